/*
 * Maps a numeric asset choice to a file path under data, decides from two name lists whether the
 * stored login may reach that path, and appends an audit line to data/log.txt. The policy check
 * reads chosenActivum, so ChoseActivumLocal must run before LogLocal, which stores the login it is
 * given before checking.
 */
using System;
using System.IO;

namespace ACP_network
{
    class AdministrativeModuleLocal : IAdministrativeModuleLocal
    {
        protected string logUsr;
        protected string logPwd;
        // naposledy zvolené aktivum, každý seznam níže povoluje jen své aktivum
        protected string chosenActivum;
        public string[] testTxt = { "fvomacka", "pnovak" };
        public string[] testPdf = { "jerry" };

        // nabídka aktiv:
        public string ChoseActivumLocal(int numberActivum)
        {
            // Any number other than 1 or 2 leaves "0", which matches neither file path.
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

        //metoda přístupu k aktivům:
        public bool ActivumPolicyLocal()
        {
            for (int i = 0; i < testTxt.Length; i++)
            {
                // A name in testTxt passes for any chosen path except the PDF, and one in testPdf
                // for any except the text file; e.g. "fvomacka" with choice 2 gets true, with
                // choice 1 false.
                if (testTxt[i] == logUsr && chosenActivum != "data/test.pdf")
                    return true;
            }
            for (int i = 0; i < testPdf.Length; i++)
            {
                if (testPdf[i] == logUsr && chosenActivum != "data/test.txt")
                    return true;
            }
            return false;
        }

        // metoda odkládající přístup do souboru:
        public void LogLocal(string logUsr, bool autoriezedLocal)//logování všech loginů a autorizací
        {
            this.logUsr = logUsr;
            DateTime date = DateTime.Now;
            using (StreamWriter w = new StreamWriter("data/log.txt", true))
            {
                w.WriteLine("{0} | {1} | heslo {2} | pristup k aktivu {3} ", date, logUsr, autoriezedLocal, ActivumPolicyLocal());
                w.Flush();
            }      
        }

        
    }
}
