/*
 * These tests run a server and a client CommunicationModule in parallel tasks over local TCP. Each
 * client send is answered by one matching server receive. The first test walks through the full
 * exchange: start, specification that returns the challenge, user name and response hash. The
 * server then checks the hash and sends the chosen file, which the client saves. The second test
 * shows the server rejecting a different client id and five-field messages, and the client's
 * SaveFile returning false when nothing is sent.
 */
using System;
using System.IO;
using System.Linq;
using System.Net.NetworkInformation;
using System.Threading;
using System.Threading.Tasks;
using Xunit;

namespace ACP_network
{
    // porty 8009 a 8010 jsou pevne: testy teto tridy nebezi soubezne
    public class NetworkTests
    {
        [Fact]
        public async Task AuthorizedClientReceivesChosenAsset()
        {
            CommunicationModule server = new CommunicationModule();
            AuthenticationModule autenticoACP = new AuthenticationModule();
            string chalenge = autenticoACP.GetChallenge();
            // The listener is started before either task runs, so the client's first send finds
            // the server ready.
            server.ListenerServer();
            Task<bool> serverTask = Task.Run(() =>
            {
                Assert.True(server.ReciveMessageCHAP(server.Offer("00000009", "nabidka")));
                // The server sends its challenge in the request, and the client receives it as the
                // return value of its specification send.
                Assert.True(server.ReciveMessageCHAP(server.Request("00000009", chalenge)));
                string loginUsr = server.ReciveMessageCHAPString();
                // The server computes the hash itself from the received user name, its own copy of
                // the password and its challenge. It then compares that hash with the one the
                // client sent.
                bool pristup = autenticoACP.AuthorizedCHAP(autenticoACP.HashCalculation(loginUsr, "Heslo.", chalenge), server.ReciveMessageCHAPString());
                // v programu jde o dva procesy a server pred odeslanim vypisuje; zde pockame, az klient posloucha na 8010
                SpinWait.SpinUntil(() => IPGlobalProperties.GetIPGlobalProperties().GetActiveTcpListeners().Any(e => e.Port == 8010), 5000);
                // LastElement is turned into the asset number. The bytes the client saves must
                // equal data/test.txt, as the final comparison checks.
                if (pristup) server.SendFile(new AuthenticationModuleLocal().ChoseActivumLocal(Convert.ToInt16(server.LastElement)));
                server.CloseSession();
                return pristup;
            });
            Task clientTask = Task.Run(() =>
            {
                CommunicationModule client = new CommunicationModule();
                client.SendMessageCHAP(client.Start("00000001", ""));
                string challengeSrvRecive = client.SendMessageCHAPstring(client.Specification("00000001", "2"));
                client.SendMessageCHAP(client.Specification("00000001", "fvomacka"));
                client.SendMessageCHAP(client.Response("00000001", new AuthenticationModule().HashCalculation("fvomacka", "Heslo.", challengeSrvRecive)));
                Assert.True(client.SaveFile("test.txt"));
            });

            // The time limit makes a stuck socket exchange fail the test instead of blocking the
            // run.
            await Task.WhenAll(serverTask, clientTask).WaitAsync(TimeSpan.FromSeconds(30));
            Assert.True(await serverTask);
            Assert.Equal(File.ReadAllBytes("data/test.txt"), File.ReadAllBytes("test.txt"));
        }

        [Fact]
        public async Task ServerRefusesAnotherClientAndShortMessages()
        {
            CommunicationModule server = new CommunicationModule();
            server.ListenerServer();
            Task serverTask = Task.Run(() =>
            {
                try
                {
                    Assert.True(server.ReciveMessageCHAP("offer"));
                    // The two false results answer, in order, the specification from client
                    // 00000002 and the five-field message.
                    Assert.False(server.ReciveMessageCHAP("request"));
                    Assert.False(server.ReciveMessageCHAP("request"));
                    // The string receive gives empty for the same two cases: another client id,
                    // then the five-field message.
                    Assert.Equal(string.Empty, server.ReciveMessageCHAPString());
                    Assert.Equal(string.Empty, server.ReciveMessageCHAPString());
                }
                finally
                {
                    // Closing in finally frees the fixed ports even when an assertion fails.
                    server.CloseSession();
                }
            });
            Task clientTask = Task.Run(() =>
            {
                CommunicationModule client = new CommunicationModule();
                client.SendMessageCHAP(client.Start("00000001", ""));
                // jiny klient nedostane odpoved
                Assert.Equal("chyba", client.SendMessageCHAPstring(client.Specification("00000002", "2")));
                // zprava s peti poli
                client.SendMessageCHAP("1|0000|110|00000021|00000001");
                // This second round repeats both bad messages against the string receive on the
                // server.
                client.SendMessageCHAP(client.Specification("00000002", "pepa"));
                client.SendMessageCHAP("1|0000|110|00000021|00000001");
                // odmitnutemu klientovi server nic neposle a klient neceka donekonecna
                Assert.False(client.SaveFile("test.txt"));
            });

            await Task.WhenAll(serverTask, clientTask).WaitAsync(TimeSpan.FromSeconds(30));
        }
    }
}
