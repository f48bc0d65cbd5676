using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Android.App;
using JaldaVex.Droid;
using Store = JaldaVex.Backend.Store;
using JaldaVex.Example;
using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.DependencyInjection;
using JaldaVex.Models;
using JaldaVex.Services;
using Newtonsoft.Json;
using Xunit;

namespace JaldaVex.Tests
{
    // The app as Android starts it (MainApplication, then MainActivity), against one backend replacement
    // for the whole run, with its own settings file; driven with the example's commands.
    public sealed class Phone : IDisposable
    {
        static readonly Lazy<WebApplication> server = new Lazy<WebApplication>(() => JaldaVex.Backend.Program.Start("http://127.0.0.1:0"));
        static readonly Lazy<string> backend = new Lazy<string>(() => server.Value.Urls.First() + "/api/WebServices");

        // The backend replacement's data, as its operator would see them.
        public static Store Backend => server.Value.Services.GetRequiredService<Store>();

        public readonly string Settings;

        public Phone(string settings = null)
        {
            Console.SetOut(sync = TextWriter.Synchronized(printed));
            Settings = settings ?? Path.Combine(Path.GetTempPath(), "jaldavex-" + Guid.NewGuid().ToString("N") + ".json");
            Environment.SetEnvironmentVariable("JALDAVEX_SETTINGS", Settings);
            Environment.SetEnvironmentVariable("JALDAVEX_BASE_URL", backend.Value);
            NewProcess();
            AndroidHost.Launch<MainApplication, MainActivity>();
        }

        // A new process starts with the app's static Session empty (the tests share one process):
        // no user, a new Tracker and Registration, the default settings; and without statistics,
        // which the app's own Clear (as at logout) stands for.
        static void NewProcess()
        {
            foreach (var field in typeof(Session).GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
                if (!field.IsLiteral)
                    field.SetValue(null, null);
            StatisticsLastWeek.Instance.Clear();
            StatisticsCustom.Instance.Clear();
        }

        public string Screen => JaldaVex.Example.Screen.Render();

        // Carries out the commands in turn; each must succeed.
        public Phone Do(params string[] commands)
        {
            foreach (var command in commands)
                Assert.Null(JaldaVex.Example.Screen.Command(command));
            return this;
        }

        // Waits until the screen shows the text.
        public Phone Sees(string text, int seconds = 10)
        {
            if (!AndroidHost.WaitUntil(() => JaldaVex.Example.Screen.Render().Contains(text), TimeSpan.FromSeconds(seconds)))
                Assert.Fail("not shown: " + text + "\n" + Screen);
            return this;
        }

        static int accounts;

        // A user signed up and consenting through the backend's own sign-up methods; answers the nickname.
        public static string NewAccount(string password = "segreta1", int bornIn = 1990, bool privacy = true)
        {
            var nick = "u" + DateTime.Now.ToString("mmss") + (++accounts);
            Environment.SetEnvironmentVariable("JALDAVEX_BASE_URL", backend.Value);
            var user = new UserClient { Name = "Anna", LastName = "Bianchi", Nickname = nick, Email = nick + "@example.it", FacebookId = "0", Profession = "N/A", BirthDate = new DateTime(bornIn, 3, 1), UserProfileId = 3, Password = password };
            Assert.True(ServiceClient.SendData("YOUR_CLIENT_ID", "UserRegister", user).Result.Status);
            if (privacy)
                Assert.True(ServiceClient.SendData("YOUR_CLIENT_ID", "UpsertUserPrivacy", new ParamsUserPrivacy { user = user, InformationPrivacy = true }).Result.Status);
            return nick;
        }

        // The backend's own login, as from another phone.
        public static TokenClient LogInElsewhere(string nick, string password = "segreta1")
        {
            var result = ServiceClient.SendData("YOUR_PUBLIC_LOGIN_TOKEN", "LoginUser", new LoginParam { UsernameOrEmail = nick, Password = password }).Result;
            Assert.True(result.Status, result.MessageForUser);
            return JsonConvert.DeserializeObject<TokenClient>(result.Object.ToString());
        }

        // A new user logged in elsewhere with a car in use (vehicleId from the catalogue); car is its id.
        public static TokenClient Driver(long vehicleId, out long car)
        {
            var user = LogInElsewhere(NewAccount());
            var result = ServiceClient.SendData(user.Guid, "UpsertEntity", new ParamsIn { EntityName = "VehicleUserClient", EntityJson = new VehicleUserClient { VehicleId = vehicleId, IsDefault = true } }).Result;
            Assert.True(result.Status, result.MessageForUser);
            car = JsonConvert.DeserializeObject<VehicleUserClient>(result.Object.ToString()).Id;
            return user;
        }

        // A trip batch as the Tracker sends it, stamped at will; accs are its band counts, the first three also its fuel bands.
        public static void Upload(string token, long car, DateTime at, double km, int seconds, double[] accs)
        {
            var trip = new DataCollectionClient { DriveInSession = Guid.NewGuid().ToString(), TimeStamp = at, DrivingTime = seconds, EsimatedKM = km, VehicleUserId = car, Accs = accs, Fuels = accs.Take(3).ToArray() };
            Assert.True(ServiceClient.SendData(token, "DataCollectionRegister", new ParamsIn { EntityName = "DataCollectionClient", EntityJson = trip }).Result.Status);
        }

        // Job 3: the login form, up to the first page after it.
        public Phone LogIn(string nick, string password = "segreta1")
        {
            Sees("=== LoginPage");
            Do("set usernameEntry " + nick, "set passwordEntry " + password, "tap loginBtn");
            return Sees("=== ");
        }

        // Job 10: the first vehicle, chosen in AddCar from ChargeCar; ends on the Home tab.
        public Phone AddFirstCar()
        {
            Sees("=== ChargeCar").Do("tap btAddCar").Sees("0:Fiat").Do("set brandPicker 0").Sees("0:Panda");
            // addBtn comes on once the backend has found the vehicle.
            Do("set modelPicker 0").Sees("0:1.2").Do("set versionPicker 0").Sees("Aggiungi Veicolo\n").Do("tap addBtn");
            return Sees("=== MainPage");
        }

        // The Auto tab, opened once it holds the car in use, which its OnAppearing reads.
        public Phone OpenAuto()
        {
            var car = typeof(JaldaVex.Views.DatiAuto).GetField("CurrentUserVehicle", BindingFlags.Instance | BindingFlags.NonPublic);
            Assert.True(AndroidHost.WaitUntil(() => Session.CurrentTabPage?.Children.OfType<JaldaVex.Views.DatiAuto>().Select(car.GetValue).SingleOrDefault() != null, TimeSpan.FromSeconds(10)));
            return Do("tap Auto");
        }

        // What the device printed (toasts, shares, notifications) while this phone ran.
        readonly StringWriter printed = new StringWriter();
        readonly TextWriter console = Console.Out, sync;

        // Waits until the device has printed the text.
        public Phone Printed(string text)
        {
            if (!AndroidHost.WaitUntil(() => { lock (sync) return printed.ToString().Contains(text); }, TimeSpan.FromSeconds(10)))
                Assert.Fail("not printed: " + text);
            return this;
        }

        // What the app prints on the console (opened links, toasts, shares) while the commands run.
        public string Prints(params string[] commands) => Prints(() => Do(commands));

        public string Prints(Action act)
        {
            int from;
            lock (sync) from = printed.ToString().Length;
            act();
            lock (sync) return printed.ToString().Substring(from);
        }

        public void Dispose()
        {
            AndroidHost.Shutdown();
            // The process ends, and with it the timer MainApplication started (else every earlier
            // launch's timer would go on rotating the banners).
            var timer = typeof(MainApplication).GetField("timer", BindingFlags.Instance | BindingFlags.NonPublic);
            (timer.GetValue(Android.App.Application.Context) as System.Threading.Timer)?.Dispose();
            Console.SetOut(console);
        }
    }
}
