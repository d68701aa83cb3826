using System;
using System.IO;
using System.Diagnostics;

namespace ACP_network
{
    class Program
    {
        static void Main(string[] args)
        {
            //Rozhraní pro ovládání a komunikaci CHAP
            Console.Title = "ACP portal";
            // One instance serves every role. On the server it holds the listener, the origin
            // client id and LastElement across the whole exchange.
            CommunicationModule coACP = new CommunicationModule();

            // Volba klient, server
            Console.WriteLine("01 - network ACP server; 02 - network ACP client;  03 - local ACP; ");
            // Only "01", "02" and "03" are handled. Any other input falls through and Main ends.
            string voba = Console.ReadLine();

            // ID
            string identifier = coACP.IdCalculation();

            // Nastartujeme klienta CHAP s potřebným objektem autentizace pro jeho potřeby:
            AuthenticationModule autenticoACP = new AuthenticationModule();

            //Příprava hlášení

            // Hlášení 1: Start: unik;ni ID|AVP(prazdny retezec):
            string avp = String.Empty;

            // Hlášení 2: Offer
            // Specifikuje nabízené aktiva
            string nabidka = "ACPserver nabizi tyto aktiva:\n 02 - test.txt";
            //CHAP pro detekci správného klienta

            // ID pro challenge hlášení
            string identifierChall = coACP.IdCalculation();

            //v případě spolupráce se serverem zpráva, když jsem server:
            string zpravaKlientovi = "";

            //Vygenerování náhodného chalange, výzva pro server
            string chalenge = autenticoACP.GetChallenge();

            // Hlášení 1 - Start:
            string startHlaseni = coACP.Start(identifier, avp);



            // Hlášení 2 - Offer:
            string offerHlaseni = coACP.Offer(identifierChall, nabidka);

            // Hlášení Request: Zadání challenge
            string requestHlaseni = coACP.Request(identifierChall, chalenge);

            if (voba == "01")
            {
                Console.Title = "ACP portal Server";
                coACP.ListenerServer();

                // Replies go out in receive order. The first message (Start) is answered with
                // Offer and the second (Specification) with Request, which carries the challenge.
                // The empty third slot means nothing is received at that step, and it only
                // finishes the exchange.
                string[] hlaseniSpolecne = { offerHlaseni, requestHlaseni, string.Empty }; //sjednocení hlášení do pole, aby se dala posílat postupně
                bool dokonceno = false;
                while (!dokonceno)
                {
                    // Clearing the origin id and LastElement on each attempt lets a restarted
                    // exchange accept a new client and drop the asset number from a failed
                    // attempt.
                    coACP.SetOriginID();
                    coACP.LastElement = string.Empty;

                    string loginUsr = string.Empty;
                    string passwordUsr = string.Empty;
                    int counter = 0;
                    // Assumed to succeed. Any failed step clears it, and the outer loop restarts
                    // from the first message.
                    dokonceno = true;

                    while (counter < hlaseniSpolecne.Length)
                    {
                        string hlaseni = hlaseniSpolecne[counter];
                        // při neúspěšném příjmu začíná komunikace znovu:
                        if (!(hlaseni == string.Empty || coACP.ReciveMessageCHAP(hlaseni)))
                        {
                            dokonceno = false;
                            break;
                        }

                        // Counter 0 needs no extra work beyond the Offer reply. Counter 1 also
                        // reads the login and the hash. Counter 2 sends the file.
                        switch (counter)
                        {
                            case 0:
                                break;

                            // Metoda ReciveMessageCHAPString přijímá login:
                            case 1:
                                // Empty means a short message or a foreign client id, and the
                                // exchange restarts. A socket error returns "chyba" instead, so it
                                // does not restart here.
                                loginUsr = coACP.ReciveMessageCHAPString();
                                if (loginUsr == string.Empty)
                                {
                                    dokonceno = false;
                                    // This break leaves only the switch; the check after it leaves
                                    // the inner loop.
                                    break;
                                }

                                // serverová kontrola uživatele: výpočet hashe, porovnání hashe:
                                string hashSrv = autenticoACP.HashCalculation(loginUsr, "Heslo.", chalenge); //pro testování budiž pevné heslo

                                Console.WriteLine("\nvypocteny hash: {0}", hashSrv);

                                //přijímám hash klienta
                                string clientHashRecive = coACP.ReciveMessageCHAPString();
                                Console.WriteLine("{0}", clientHashRecive);
                                // The hashes are compared as exact strings. The client hash is the
                                // last field of its Response message.
                                if (autenticoACP.AuthorizedCHAP(hashSrv, clientHashRecive)) //Když se hashe rovnají, uživatel je přihlášen a může se podívat na aktivum:
                                {
                                    zpravaKlientovi = "mas pristup k aktivum";
                                    Console.WriteLine("Uzivatel ma pristup k aktivum");
                                }
                                else //když nejsou hashe shodné:
                                {
                                    zpravaKlientovi = "nemas pristup k ativum";
                                    Console.WriteLine("Uzivatel nema pristup k aktivum");
                                }
                                break;
                            case 2:
                                string finish = coACP.Finish(identifierChall, zpravaKlientovi);
                                //tu poslat cestu k souboru - v závislosti na přístupu
                                AuthenticationModuleLocal localACP = new AuthenticationModuleLocal();
                                // LastElement still holds the asset number from the Specification
                                // message, because ReciveMessageCHAPString never writes the
                                // property. The client must already be listening on 8010 in
                                // SaveFile.
                                if (zpravaKlientovi == "mas pristup k aktivum" && int.TryParse(coACP.LastElement, out int cisloAktiva)) coACP.SendFile(localACP.ChoseActivumLocal(cisloAktiva));
                                break;
                        }
                        if (!dokonceno)
                        {
                            break;
                        }
                        counter++;
                    }
                }
                // A full pass leaves dokonceno true, so the server handles one successful exchange
                // per run.
                Console.ReadKey();
            }
            else if (voba == "02") //spuštění jako klient
            {
                Console.Title = "ACP portal Client";

                //Krok 1: Start rozhraní pro klienta a výběr aktiva vzdálené správy
                coACP.SendMessageCHAP(startHlaseni);

                Console.Write("zvol cislo nabizeneho aktiva: ");
                // The server parses this with int.TryParse; with no integer, no file is sent.
                string chosenActClient = Console.ReadLine();
                string speci = coACP.Specification(identifier, chosenActClient);
                //Krok 2: Challenge specifikace
                string challengeSrvRecive = coACP.SendMessageCHAPstring(speci);
                // This is the challenge from the Request reply, or "chyba" if the reply was short
                // or the connection failed.
                Console.WriteLine("\n{0}", challengeSrvRecive);

                //Krok 3: Login a heslo z konzole: 
                Console.Write("zadejte login: ");
                // Lower-cased here, and the server hashes the login exactly as received, so both
                // sides hash the same text.
                string loginUsr = Console.ReadLine().ToLower();
                string heslo = autenticoACP.GetPassword();
                Console.WriteLine();

                // posílání loginu na server
                string logUser = coACP.Specification(identifier, loginUsr);
                // The send order has to match the server's receive order: Start, Specification,
                // login, Response.
                coACP.SendMessageCHAP(logUser);

                //Krok 4: přijaté hashe z challenge .. výpočet hashe:
                string spravKlient = autenticoACP.HashCalculation(loginUsr, heslo, challengeSrvRecive);
                Console.WriteLine("\nvypocitany hash: {0}", spravKlient);
                // Krok 5: - Response s spoečným hashem:
                //Odeslání hashe pro validaci proti protistraně:
                string responseHlaseni = coACP.Response(identifier, spravKlient);
                coACP.SendMessageCHAP(responseHlaseni);

                // Přijetí vytvořeného souboru nebo hláška o chybějícím spojení:
                coACP.SaveFile("test.txt");
                // SaveFile deletes any old test.txt first, so the file exists only if it arrived
                // in this run.
                if (File.Exists("test.txt"))
                Process.Start(new ProcessStartInfo("test.txt") { UseShellExecute = true });

                Console.ReadKey();
            }
            else if (voba == "03")
            {

                string pokracuj = "y";

                while (pokracuj == "y")
                {
                    Console.Title = "ACP Portal local";
                    Console.WriteLine("Vyberte si aktivum:");
                    Console.WriteLine("01 - test.pdf 02 - test.txt");
                    int numberActivum;
                    // Asks again until an integer is typed. The range is not checked, and numbers
                    // other than 1 or 2 give the "0" path.
                    while (!int.TryParse(Console.ReadLine(), out numberActivum))
                    {
                        Console.WriteLine("Neplatna volba aktiva, zvolte znovu:");
                    }

                    Console.Write("zadejte login: ");
                    string pokusUsr = Console.ReadLine().ToLower();

                    // This instance only prompts for the password. The next one carries the
                    // credentials.
                    AuthenticationModuleLocal autenti = new AuthenticationModuleLocal();
                    string pokusPwd = autenti.GetPasswordL();
                    AuthenticationModuleLocal autentiLogClient = new AuthenticationModuleLocal(pokusUsr, pokusPwd);
                    // Must run before OpenActivumLocal and LogLocal, because both evaluate the
                    // policy against this choice.
                    string vybranoAktivum = autentiLogClient.ChoseActivumLocal(numberActivum);

                    //poslání loginu na autentizaci a povolení/eskalace na přístup aktiv:
                    autentiLogClient.OpenActivumLocal(vybranoAktivum);

                    //logování do souboru:
                    autentiLogClient.LogLocal(pokusUsr);

                    Console.WriteLine("\nPrejete si pokracovat: Y/N");
                    // Lower-cased, so both "Y" and "y" continue.
                    pokracuj = Console.ReadLine().ToLower();
                    Console.Clear();
                }
                Console.Read();
            }


        }
    }
}
