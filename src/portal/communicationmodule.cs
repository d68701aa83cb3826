using System;
using System.Linq;
using System.Text;
using System.Net;
using System.Net.Sockets;
using System.IO;

namespace ACP_network
{
    #region Interface ICommunicationModule
    internal interface ICommunicationModule
    {
        void ListenerServer();
        void CloseSession();
        bool ReciveMessageCHAP(string message);
        string ReciveMessageCHAPString();
        void SendMessageCHAP(string zprava);
        string SendMessageCHAPstring(string message);
        bool SendFile(string cFile);
        bool SaveFile(string cFile);
        string IdCalculation();
        string Start(string identifier, string avp);
        string Offer(string identifier, string avp);
        string Specification(string identifier, string avp);
        string Request(string identifier, string avp);
        string Response(string identifier, string avp);
        string Finish(string identifier, string avp);
    }
    #endregion

    #region Class CommunicationModule
    class CommunicationModule
    {
        /// <summary>
        /// Created by ListenerServer and shared by both receive methods and CloseSession, so
        /// ListenerServer must run before any of them.
        /// </summary>
        TcpListener listener = null;
        /// <summary>
        /// Holds the connection most recently accepted by a receive method; each receive replaces
        /// it and closes it when done.
        /// </summary>
        TcpClient client = null;

        // ID prvního klienta, kvůli omezení na jednoho klienta v rámci jednoho běhu komunikace
        private string OriginClientID = String.Empty;

        /// <summary>
        /// Set only by ReciveMessageCHAP; ReciveMessageCHAPString declares a local of the same name
        /// and leaves this untouched. After the server's Offer and Request replies it therefore
        /// holds the client's Specification payload, which Main parses as the asset number.
        /// </summary>
        private string lastElement;
        public string LastElement
        {
            get { return this.lastElement; }  // get method
            set { this.lastElement = value; }  // set method
        }


        // pro opětovném spuštění aplikace, odstranění originálu
        public void SetOriginID()
        {
            // With the binding cleared, the next ReciveMessageCHAP adopts whatever identifier
            // arrives first.
            OriginClientID = String.Empty;
        }

        //metoda listener pro CHAP
        public void ListenerServer()
        {
            int port = 8009;
            try
            {
                // Listens on every local interface; a SocketException is only printed, and the
                // caller is not told.
                listener = new TcpListener(IPAddress.Any, port);
                listener.Start();
                Console.Write("posloucham...\n");
            }
            catch (SocketException e)
            {
                Console.WriteLine("nastal nasledujici problem cislo: {0}: {1}", e.ErrorCode, e.Message);
            }
        }

        //uzavření spojení
        public void CloseSession()
        {
            // Stops the listener created by ListenerServer.
            listener.Stop();
            Console.WriteLine("uzaviram spojeni");
        }

        //příjem zprávy od klienta CHAP
        public bool ReciveMessageCHAP(string message)
        {
            string idClient = String.Empty;
            try
            {
                // Blocks until a client connects; every message arrives on its own connection.
                client = listener.AcceptTcpClient();
                Byte[] data = new Byte[1024]; // buffer pro příjem zprávy
                string response = null;
                NetworkStream stream = client.GetStream();

                // Only the bytes returned by this single read, at most 1024, are decoded and
                // split.
                int i = stream.Read(data, 0, data.Length);
                response = System.Text.Encoding.Default.GetString(data, 0, i);
                Console.WriteLine("PRIJATO:: {0}\n", response);

                string[] splitSpolu = response.Split('|');
                // With fewer than six fields nothing is replied, idClient stays empty and the
                // method returns false.
                if (splitSpolu.Length < 6)
                {
                    //Chyba
                }
                else
                {
                    // uložíme id klienta, omezit na jednoho klienta:
                    if (OriginClientID == String.Empty) OriginClientID = splitSpolu[4];
                    // The first valid message binds the session to its identifier; a message
                    // carrying another identifier is closed without reply and returns false.
                    if (OriginClientID == splitSpolu[4])
                    {
                        idClient = splitSpolu[4];
                        this.LastElement = splitSpolu[5];
                        //Odpověř 
                        Byte[] msg = System.Text.Encoding.Default.GetBytes(message);
                        // The reply is the caller's next protocol message, e.g. the Offer sent
                        // back for the client's Start.
                        stream.Write(msg, 0, msg.Length);
                        Console.Write("ODESLANO:: {0}\n{1}", message, splitSpolu[5]);
                    }
                }

                stream.Close();
                client.Close();

            }
            catch (SocketException e)
            {
                Console.WriteLine("nastal nasledujici problem cislo: {0}: {1}", e.ErrorCode, e.Message);
            }
            // True only when the message came from the bound client and was answered.
            return idClient != String.Empty && OriginClientID == idClient ? true : false;
        }

        //podpůrná metoda CHAP pro zaslání hodnoty (specifikace)
        public string ReciveMessageCHAPString()
        {
            // Stays empty for a short message or another client's identifier, which Main treats as
            // a failed login and restarts the exchange.
            string LastElement = String.Empty;
            try
            {
                client = listener.AcceptTcpClient();
                Byte[] data = new Byte[1024];
                string response = null;
                NetworkStream stream = client.GetStream();

                int i = stream.Read(data, 0, data.Length);
                response = System.Text.Encoding.Default.GetString(data, 0, i);
                Console.WriteLine("PRIJATO:: {0}", response);


                // Needs six fields and the bound identifier; otherwise the connection is closed
                // without reply.
                string[] splitSpolu = response.Split('|');
                //Vyhodnocení správného klienta
                if (splitSpolu.Length < 6 || OriginClientID != splitSpolu[4])
                {
                    //CHyba
                }
                else
                {


                    LastElement = splitSpolu[5];
                    //Odpověř 
                    Byte[] msg = System.Text.Encoding.Default.GetBytes(response);
                    // The received message itself is echoed back; the client's SendMessageCHAP
                    // only prints that reply.
                    stream.Write(msg, 0, msg.Length);
                    Console.Write("ODESLANO:: {0}", splitSpolu[5]);
                }

                stream.Close();
                client.Close();

                return LastElement;
            }
            catch (SocketException e)
            {
                Console.WriteLine("nastal nasledujici problem cislo: {0}: {1}", e.ErrorCode, e.Message);
                // A socket failure returns "chyba" instead of the empty string used for a rejected
                // message.
                LastElement = "chyba";
                return LastElement;


            }

         }


        public void SendMessageCHAP(string zprava)//Zpráva je odesílána na strany server, čeká na odpověď zpátky
        {
            try
            {
                int portServeru = 8009;
                // Each call opens a fresh connection to the loopback address, since the server
                // accepts one message per connection.
                TcpClient client1 = new TcpClient("127.0.0.1", portServeru);

                Byte[] message = System.Text.Encoding.Default.GetBytes(zprava);

                NetworkStream stream = client1.GetStream();

                stream.Write(message, 0, message.Length);
                Console.Write("SEND {0}\n", zprava);

                message = new Byte[512];
                string response = string.Empty;

                // One read of up to 512 bytes takes the server's reply, which is printed and
                // discarded.
                int i = stream.Read(message, 0, message.Length);
                response = System.Text.Encoding.Default.GetString(message, 0, i);
                Console.WriteLine("Received: {0}", response);

                stream.Close();
                client1.Close();
            }
            catch (SocketException e)
            {
                Console.WriteLine("{0} : {1}", e.ErrorCode, e.Message);
            }


        }


        public string SendMessageCHAPstring(string message)//Zpráva je odesílána na strany server, čeká na odpověď zpátky
        {
            string LastElement;
            try
            {
                int portServeru = 8009;
                TcpClient client1 = new TcpClient("127.0.0.1", portServeru);

                Byte[] data = System.Text.Encoding.Default.GetBytes(message);

                NetworkStream stream = client1.GetStream();

                stream.Write(data, 0, data.Length);
                Console.Write("SEND {0}\n", message);

                data = new Byte[512];


                string response=string.Empty;
                int i = stream.Read(data, 0, data.Length);
                response = System.Text.Encoding.Default.GetString(data, 0, i);

                stream.Close();
                client1.Close();

                string[] splitSpolu = response.Split('|');

                // Returns the reply's payload field, for the Specification message the server's
                // challenge, or "chyba" when fewer than six fields arrive.
                LastElement = splitSpolu.Length < 6 ? "chyba" : splitSpolu[5];
            }
            catch (SocketException e)
            {
                Console.WriteLine("{0} : {1}", e.ErrorCode, e.Message);
                LastElement = "chyba";

            }
            return LastElement;
        }

        #region Metody pro přenos souborů
        //Odeslání souboru Server -> Klient
        public bool SendFile(string cFile)
        {

            // A missing file returns false before any connection is made.
            if (!File.Exists(cFile)) { return false; }

            int port = 8010;
            // Created outside the try, so a failed connection throws to the caller instead of
            // being handled here.
            TcpClient client = new TcpClient("127.0.0.1", port);
            try
            {
                client.ReceiveTimeout= 1000;
                using (NetworkStream ns = client.GetStream())
                {
                    byte[] data = File.ReadAllBytes(cFile);
                    // The whole file goes in one write; closing the connection afterwards marks
                    // the end, which SaveFile's read loop waits for.
                    ns.Write(data, 0, data.Length);
                    ns.Flush();
                    Console.WriteLine("sending... {0}", data.Length);
                }
            }
            finally
            {
                if (client != null)
                    client.Close();
            }
            return true;
        }

        //Uložení přicházejícího souboru
        public bool SaveFile(string cFile)
        {
            //Pokud existuje soubor
            if (File.Exists(cFile))
            {
                FileInfo file = new FileInfo(cFile);
                // Removing the old copy first means File.Exists afterwards tells Main whether a
                // transfer produced a file.
                file.Delete();
            }
            // Port na kterém poslouchám
            IPAddress ipServer = IPAddress.Parse("127.0.0.1");
            int port = 8010;
            // This listener is local to the method and separate from the CHAP listener on port
            // 8009.
            TcpListener listener = new TcpListener(ipServer, port);
            listener.Start();
            // bez přístupu se server nepřipojí: hláška o chybějícím spojení místo nekonečného čekání
            if (!listener.Server.Poll(5000000, SelectMode.SelectRead))
            {
                // Reached when no connection is pending within 5000000 microseconds, i.e. five
                // seconds.
                listener.Stop();
                Console.WriteLine("\nchybi spojeni se serverem, soubor nebyl prijat");
                return false;
            }
            //Klient se připojil
            TcpClient client = listener.AcceptTcpClient();
            try
            {
                using (NetworkStream ns = client.GetStream())
                {
                    // A read that waits longer than 1000 ms throws an IOException.
                    client.ReceiveTimeout = 1000;
                    using (Stream output = new FileStream(cFile, FileMode.Create, FileAccess.ReadWrite))
                    {
                        byte[] buffer = new byte[1024];
                        int read;
                        // Read returns 0 only when the sender closes, so this loop copies until
                        // SendFile finishes.
                        while ((read = ns.Read(buffer, 0, buffer.Length)) != 0)
                            output.Write(buffer, 0, read);
                    }
                }
            }
            finally
            {
                if (client != null)
                    client.Close();
            }
            listener.Stop();
            return true;

        }
#endregion Prenos souboru

        #region Vypocet id
        public string IdCalculation()
        {
            DateTime date = DateTime.Now;
            // Joins hour, minute and millisecond without padding, e.g. 9:05:042 gives "9", "5",
            // "42", then "9542", padded to "00009542". At most 2 + 2 + 3 = 7 digits arise, so
            // PadLeft always yields exactly eight characters.
            int[] creationID = new int[3]
                {date.Hour,
                date.Minute,
                date.Millisecond };
            string hexaId;
            string stringId = (String.Join(String.Empty, creationID));
            hexaId = stringId.PadLeft(8, '0');

            return hexaId;
        }

        #endregion

        #region hlášení
        /// <summary>
        /// Command code 000 opens the exchange; Main sends it with an empty payload.
        /// </summary>
        public string Start(string identifier, string avp)
        {
            string ver = "1";
            string flags = "0000";

            //Start;
            string CmdC = "000";

            //Vypočítání délky
            int SumID = identifier.Length + avp.Length + 13;
            // The 13 counts the fixed characters: version (1), flags (4), code (3) and five
            // separators; the length field itself is not included. E.g. identifier "00009542" with
            // an empty payload gives 8 + 0 + 13 = 21, written "00000021".
            string len = SumID.ToString().PadLeft(8, '0');

            string[] hlaseniStart = { ver, flags, CmdC, len, identifier, avp };
            return String.Join("|", hlaseniStart);
        }

        /// <summary>
        /// Code 001; the server returns it, carrying its asset list, as the reply to Start.
        /// </summary>
        public string Offer(string identifier, string avp)
        {
            string ver = "1";
            string flags = "0000";

            // Offer;
            string CmdC = "001";

            //Vypočítání délky
            int SumID = identifier.Length + avp.Length + 13;
            string len = SumID.ToString().PadLeft(8, '0');

            string[] hlaseniOffer = { ver, flags, CmdC, len, identifier, avp };
            return String.Join("|", hlaseniOffer);
        }

        /// <summary>
        /// Code 110; the client uses it for its asset number and its login.
        /// </summary>
        public string Specification(string identifier, string avp)
        {
            string ver = "1";
            string flags = "0000";

            // Specification;
            string CmdC = "110";

            //Vypočítání délky
            int SumID = identifier.Length + avp.Length + 13;
            string len = SumID.ToString().PadLeft(8, '0');
            string[] hlaseniSpecification = { ver, flags, CmdC, len, identifier, avp };
            return String.Join("|", hlaseniSpecification);
        }

        /// <summary>
        /// Code 101; carries the challenge, returned by the server as the reply to Specification.
        /// </summary>
        public string Request(string identifier, string avp)
        {
            string ver = "1";
            string flags = "0000";

            // Request;
            string CmdC = "101";

            //Vypočítání délky
            int SumID = identifier.Length + avp.Length + 13;
            string len = SumID.ToString().PadLeft(8, '0');

            string[] hlaseniRequest = { ver, flags, CmdC, len, identifier, avp };
            return String.Join("|", hlaseniRequest);
        }

        /// <summary>
        /// Code 010; carries the client's digest.
        /// </summary>
        public string Response(string identifier, string avp)
        {
            string ver = "1";
            string flags = "0000";

            // Response;
            string CmdC = "010";

            //Vypočítání délky
            int SumID = identifier.Length + avp.Length + 13;
            string len = SumID.ToString().PadLeft(8, '0');

            string[] hlaseniResponse = { ver, flags, CmdC, len, identifier, avp };
            return String.Join("|", hlaseniResponse);
        }
        /// <summary>
        /// Code 111; same layout, with the server's access message as payload.
        /// </summary>
        public string Finish(string identifier, string avp)
        {
            string ver = "1";
            string flags = "0000";

            // Finish;
            string CmdC = "111";

            //Vypočítání délky
            int SumID = identifier.Length + avp.Length + 13;
            string len = SumID.ToString().PadLeft(8, '0');

            string[] hlaseniFinish = { ver, flags, CmdC, len, identifier, avp };
            return String.Join("|", hlaseniFinish);
        }

        #endregion
    }
    #endregion
}
