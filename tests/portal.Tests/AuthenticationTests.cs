/*
 * Tests for two authentication modules. AuthenticationModule's challenge hash must match only for
 * the same user, password and challenge. AuthenticationModuleLocal checks local passwords, asset
 * policy, log appending and opening an asset. These tests read files under data/ relative to the
 * working directory.
 */
using System;
using System.IO;
using Xunit;

namespace ACP_network
{
    public class AuthenticationTests
    {
        [Fact]
        public void ChapGrantsOnlySamePasswordAndChallenge()
        {
            AuthenticationModule autenticoACP = new AuthenticationModule();
            string chalenge = autenticoACP.GetChallenge();
            string hashSrv = autenticoACP.HashCalculation("fvomacka", "Heslo.", chalenge);

            // A second, fresh module gives the same hash for the same user, password and
            // challenge, so the hash depends only on those three inputs.
            Assert.True(autenticoACP.AuthorizedCHAP(hashSrv, new AuthenticationModule().HashCalculation("fvomacka", "Heslo.", chalenge)));
            // The password differs only in the case of its first letter, so this shows the check
            // is case-sensitive.
            Assert.False(autenticoACP.AuthorizedCHAP(hashSrv, autenticoACP.HashCalculation("fvomacka", "heslo.", chalenge)));
            // The test expects a second GetChallenge call to return a different challenge, so the
            // hash it produces must not match.
            Assert.False(autenticoACP.AuthorizedCHAP(hashSrv, autenticoACP.HashCalculation("fvomacka", "Heslo.", autenticoACP.GetChallenge())));
        }

        [Fact]
        public void LocalRulesAndAssets()
        {
            AuthenticationModuleLocal fvomacka = new AuthenticationModuleLocal("fvomacka", "heslo.");
            AuthenticationModuleLocal knovak = new AuthenticationModuleLocal("knovak", "letadlo");
            Assert.True(fvomacka.AuthorizedLocal() && fvomacka.ActivumPolicyLocal());
            Assert.True(knovak.AuthorizedLocal());
            // knovak passes the password check but is refused by the asset policy, so the two
            // checks are separate.
            Assert.False(knovak.ActivumPolicyLocal());
            Assert.False(new AuthenticationModuleLocal("fvomacka", "letadlo").AuthorizedLocal());

            // The choice of asset changes what ActivumPolicyLocal returns afterwards, so the order
            // of these calls matters. Asset 1 turns fvomacka's access off, asset 2 turns it back
            // on, and asset 3 returns "0" instead of a path.
            Assert.True(File.Exists(fvomacka.ChoseActivumLocal(1)));
            Assert.False(fvomacka.ActivumPolicyLocal()); // test.pdf jen pro testPdf
            Assert.True(File.Exists(fvomacka.ChoseActivumLocal(2)));
            Assert.True(fvomacka.ActivumPolicyLocal());
            Assert.Equal("0", fvomacka.ChoseActivumLocal(3));
        }

        [Fact]
        public void LogLocalAppendsEveryTry()
        {
            new AuthenticationModuleLocal("knovak", "letadlo").LogLocal("knovak");

            string[] log = File.ReadAllLines("data/log.txt");
            // Only the last line is checked, because earlier runs have left their lines in the
            // log.
            Assert.EndsWith("| knovak | heslo True | pristup k aktivu False ", log[log.Length - 1]);
        }

        [Fact]
        public void OpenActivumLocalOpensOnlyForAuthorizedUser()
        {
            TextWriter puvodni = Console.Out;
            StringWriter vystup = new StringWriter();
            // Console output is captured so the test can search it for the refusal and error
            // messages.
            Console.SetOut(vystup);
            try
            {
                AuthenticationModuleLocal fvomacka = new AuthenticationModuleLocal("fvomacka", "heslo.");
                fvomacka.OpenActivumLocal(fvomacka.ChoseActivumLocal(2));
                Assert.DoesNotContain("nemate pristup k danemu aktivu!!!", vystup.ToString());
                Assert.DoesNotContain("Doslo k chybe", vystup.ToString());

                new AuthenticationModuleLocal("fvomacka", "spatne").OpenActivumLocal(fvomacka.ChoseActivumLocal(2));
                Assert.Contains("nemate pristup k danemu aktivu!!!", vystup.ToString());
            }
            finally
            {
                // Restoring the original writer in finally keeps later tests printing to the real
                // console even if an assertion fails.
                Console.SetOut(puvodni);
            }
        }
    }
}
