/*
 * Declares an interface requiring ChoseActivumLocal and a class with a method of that name that
 * maps asset numbers to file paths under data.
 */
namespace ACP_network
{
    internal interface IAdministrativeModuleLocal
    {
        string ChoseActivumLocal(int numberActivum);
    }
    class AdministrativeModule{
        // testovací uživatelé:
        private string[] user = { "fvomacka", "Heslo." };


        // nabídka aktiv:
        public string ChoseActivumLocal(int numberActivum)
        {
            // Numbers other than 1 or 2 return "0".
            string chosenActivum = "0";
            switch (numberActivum)
            {
                case 1:
                    chosenActivum = "data/test1.txt";
                    break;
                case 2:
                    chosenActivum = "data/test.txt";
                    break;
            }
            return chosenActivum;
        }
    }
       
}
