/*
 * Provides the CHAP pieces of the network exchange: a random Base64 challenge, a SHA-1 digest over
 * login, password, a fixed prefix and the challenge, a string comparison of the two digests,
 * masked console password entry and numeric asset choice. The server and the client each call
 * HashCalculation with the same challenge, so their digests match only when the client typed the
 * password the server uses.
 */
using System;
using System.Linq;
using System.Text;
using System.Security.Cryptography;

namespace ACP_network
{
    internal interface IAuthenticationModule
    {
        bool AuthorizedCHAP(string srvHash, string cliHash);
        string ChoseActivumCHAP(int numberActivum);
        string GetChallenge();
        string HashCalculation(string login, string password, string challenge);
        string GetPassword();
    }

    class AuthenticationModule : IAuthenticationModule
    {
        // testovací uživatelé pro server:
        protected string[] user = {"fvomacka", "Heslo." };

        public bool AuthorizedCHAP(string srvHash, string cliHash)
        {
            if (srvHash == cliHash)
            {
                return true;
            }
            else return false;
        }

        public string ChoseActivumCHAP(int numberActivum)
        {
            // Numbers other than 1 or 2 return an empty string.
            string chosenActivum = String.Empty;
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

        public string GetChallenge()
        {
            RNGCryptoServiceProvider rngCsp = new RNGCryptoServiceProvider();
            // Five random bytes encode as eight Base64 characters ending in one '='.
            byte[] buffer = new byte[5]; //pracujeme s 8bitovou bytovou zprávou
            rngCsp.GetBytes(buffer); //náhodně naplníme buffer
            return Convert.ToBase64String(buffer); //převedeme buffer na text
        }

        public string HashCalculation(string login, string password, string challenge)
        {
            string zacatekFiltru = "7514895"; // pevná předpona filtru

            string hlaseni = login + password + zacatekFiltru + challenge; // spojení, protože metoda ComputeHash bere jen jeden argument
            HashAlgorithm hash = SHA1.Create();
            // Encoding.Default turns the text into bytes, so both sides need the same default
            // encoding for equal digests.
            byte[] hashcode = hash.ComputeHash(Encoding.Default.GetBytes(hlaseni));

            StringBuilder hashWord = new StringBuilder();
            for (int i = 0; i < hashcode.Length; i++)
            {
                // Each byte is written in decimal without padding or separators, so the 20 SHA-1
                // bytes give 20 to 60 digits; bytes 7 and 200 become "7200".
                hashWord.Append(hashcode[i].ToString());
            }

            return hashWord.ToString();
        }

        public string GetPassword()
        {
            ConsoleKeyInfo key = new ConsoleKeyInfo();
            Console.Write("Zadejte heslo: ");
            string password = String.Empty;

            while (true)
            {
                // Keys are not echoed; every key other than Enter, Backspace included, is appended
                // as its character and shown as one asterisk.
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
