/*
 * Implements the local mode: an instance holds a login and password, checks them against two fixed
 * credential pairs, records the chosen asset path, checks a per-file name list, opens the file
 * through the shell when both checks pass and appends the outcome to data/log.txt. The policy
 * check reads the path stored by ChoseActivumLocal, so that call must come before OpenActivumLocal
 * and LogLocal. Main uses one instance only to read the password and a second one, built with the
 * credentials, for the rest.
 */
using System;

namespace ACP_network
{
    internal interface IAuthenticationModuleLocal
    {
        bool AuthorizedLocal();
        bool ActivumPolicyLocal();
        void OpenActivumLocal(string soubor);
        string ChoseActivumLocal(int numberActivum);
        void LogLocal(string logUsr);
    }
    class AuthenticationModuleLocal : IAdministrativeModuleLocal
    {
        protected string logUsr;
        protected string logPwd;
        // naposledy zvolené aktivum, každý seznam níže povoluje jen své aktivum
        protected string chosenActivum;

        // testovací uživatelé pro roli klienta:
        protected string[] user = { "fvomacka", "heslo." };
        protected string[] user1 = { "knovak", "letadlo" };
        public string[] testTxt = { "fvomacka", "pnovak" };

        public string[] testPdf = { "jerry" };
              

        /// <summary>
        /// Both default to empty strings, which match neither credential pair.
        /// </summary>
        public AuthenticationModuleLocal(string logUsr = "", string logPwd = "")
        {
            this.logUsr = logUsr;
            this.logPwd = logPwd;
        }

        /// <summary>
        /// Comparison is exact and case-sensitive; e.g. "knovak" with "letadlo" passes here, but
        /// that name is in neither list below, so OpenActivumLocal still refuses it.
        /// </summary>
        public bool AuthorizedLocal()
        {
            //Metoda ověřuje heslo zadaného loginu bez CHAP hashe, v případě uživatelské roli klienta
            if (( user[0] == logUsr && (user[1] == logPwd)))
                return true;
            else if ((user1[0] == logUsr && (user1[1] == logPwd)))
                return true;
            else
                return false;
        }
        //metoda přístupu k aktivům:
        public bool ActivumPolicyLocal()
        {
            for (int i = 0; i < testTxt.Length; i++)
            {
                if (testTxt[i] == logUsr && chosenActivum != "data/test.pdf")
                    return true;
            }
            for (int i = 0; i < testPdf.Length; i++)
            {
                if (testPdf[i] == logUsr && chosenActivum != "data/test.txt" )
                    return true;
            }
            return false;
        }

        //Metoda pro otevření souboru:
        public void OpenActivumLocal(string soubor)
        {
            try
            {
            // AuthorizedLocal runs first and, through short-circuiting, the policy check runs only
            // if it passes.
            if (AuthorizedLocal() && ActivumPolicyLocal())
                {
                    // UseShellExecute opens the path with the program associated with its file
                    // type; a missing file or the path "0" throws and is reported by the catch
                    // below.
                    System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(soubor) { UseShellExecute = true });
                }
                else
                {
                    Console.WriteLine("\nnemate pristup k danemu aktivu!!!");
                }
            }
            catch
            {
               Console.WriteLine("\nDoslo k chybe - spatne zadane aktivum, neplatny login nebo heslo ");
            }
        }
        // nabídka aktiv:
        public string ChoseActivumLocal(int numberActivum)
        {
            chosenActivum = "0";
            switch (numberActivum)
            {
                case 1:
                    chosenActivum = "data/test.pdf";
                    break;
                case 2:
                    chosenActivum = "data/test.txt";
                    break;
            }
            return chosenActivum;
        }

        //metoda odkládající přístup do souboru:
        public void LogLocal(string logUsr)
        {
            // Overwrites the stored login, so the checks below and any later call use this name.
            this.logUsr = logUsr;
            DateTime date = DateTime.Now;
            using (System.IO.StreamWriter w = new System.IO.StreamWriter("data/log.txt", true))
            {
                // Both checks are evaluated at write time with the stored password and the last
                // chosen path.
                w.WriteLine("{0} | {1} | heslo {2} | pristup k aktivu {3} ", date, logUsr, AuthorizedLocal(), ActivumPolicyLocal());
                w.Flush();
            }
        }

        public string GetPasswordL()
        {
            ConsoleKeyInfo key = new ConsoleKeyInfo();
            Console.Write("Zadejte heslo: ");
            string password = String.Empty;

            while (true)
            {
                key = Console.ReadKey(true);
                //zda uživatel zadal Enter, hotový řetězec hesla je uložen do proměnné password a vrácen
                if (key.Key == ConsoleKey.Enter)
                {
                    break;
                }
                password = password + key.KeyChar;
                Console.Write("*");
            }
            return password;
        }
    }
}
