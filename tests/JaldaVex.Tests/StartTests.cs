/*
 * Checks the first start and how a failed backend call is logged. The first test runs two Phones
 * on one settings file: the first shows the tutorial, and the second, reading that same file,
 * opens straight on the login form. The failure test points JALDAVEX_BASE_URL at a bare TCP
 * listener and counts the connections it gets. The last test takes a new account through login and
 * the first car to the tab bar.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using JaldaVex.Example;
using JaldaVex.Services;
using Xunit;

namespace JaldaVex.Tests
{
    // Jobs 1 and 2, D1: the start shows the tutorial once, then the login form.
    public class StartTests
    {
        [Fact]
        public void FirstStartShowsTheTutorialThenTheLogin()
        {
            // Kept past the first Phone's disposal so the second start reuses the same settings
            // file.
            string settings;
            using (var phone = new Phone())
            {
                settings = phone.Settings;
                phone.Sees("=== TutorialPage").Do("tap Inizia").Sees("=== LoginPage");
                Assert.StartsWith("comando sconosciuto", Screen.Command("dance"));
            }
            using (var again = new Phone(settings))
                again.Sees("=== LoginPage");
        }
    
        // Every call rests on ServiceClient: one that fails is logged once, and the failed log is not.
        [Fact]
        public void AFailedCallIsLoggedOnceNotOverAndOver()
        {
            var server = new TcpListener(IPAddress.Loopback, 0);
            server.Start();
            int connections = 0;
            // Accepts each connection and closes it unanswered, so every request fails; the loop
            // ends when Stop makes AcceptTcpClient throw.
            Task.Run(() =>
            {
                while (true)
                {
                    server.AcceptTcpClient().Close();
                    Interlocked.Increment(ref connections);
                }
            });
            var backend = Environment.GetEnvironmentVariable("JALDAVEX_BASE_URL");
            Environment.SetEnvironmentVariable("JALDAVEX_BASE_URL", "http://127.0.0.1:" + ((IPEndPoint)server.LocalEndpoint).Port + "/api/WebServices");
            try
            {
                Assert.False(ServiceClient.SendData("token", "LogoutUser").Result.Status);
                Thread.Sleep(2000);
                // One connection for the call and a few for its log; a failed log that was logged
                // again would keep the count climbing within the two seconds.
                Assert.InRange(connections, 1, 4);
            }
            finally
            {
                server.Stop();
                Environment.SetEnvironmentVariable("JALDAVEX_BASE_URL", backend);
            }
        }

        [Fact]
        public void LoginThenFirstCarReachesHome()
        {
            var nick = Phone.NewAccount();
            using (var phone = new Phone())
            {
                phone.Do("tap Inizia").LogIn(nick).AddFirstCar().Sees("schede: *Home | Auto | Oggi | Profilo");
            }
        }
    }
}
