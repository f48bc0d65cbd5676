/*
 * Drives the signed-in app with replayed GPS tracks and stubbed battery, connectivity,
 * notification and push plugins, then checks the screen, the plugin state and what the backend
 * replacement holds for today. The constructor speeds the replay to one fix every 50 ms. Dispose
 * restores 300 ms, a full charging battery and a connection, because these plugin settings are
 * static and would otherwise carry into the next test. Track writes a CSV that the phone replays
 * through the "drive" command, and Today and KmToday read the uploads back with the app's own
 * token and car.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using Android.App;
using Android.Content;
using JaldaVex.Models;
using JaldaVex.Services;
using Newtonsoft.Json.Linq;
using Plugin.Battery;
using Plugin.Battery.Abstractions;
using Plugin.Connectivity;
using Plugin.FirebasePushNotification;
using Plugin.Geolocator;
using Xamarin.Forms;
using Xunit;

namespace JaldaVex.Tests
{
    // Jobs D1, D3, 46-50 and 52: the location service, trip detection and upload, the drive lock
    // screen, shake, battery policy and push. Tracks replay a fix every 50 ms to keep runs short.
    public sealed class TripTests : IDisposable
    {
        public TripTests()
        {
            CrossGeolocator.ReplayInterval = TimeSpan.FromMilliseconds(50);
        }

        public void Dispose()
        {
            CrossGeolocator.ReplayInterval = TimeSpan.FromMilliseconds(300);
            Battery(100, BatteryStatus.Charging);
            CrossConnectivity.Current.IsConnected = true;
        }

        static void Battery(int percent, BatteryStatus status)
        {
            CrossBattery.Current.RemainingChargePercent = percent;
            CrossBattery.Current.Status = status;
        }

        /// <summary>
        /// Shared by all tracks, so each new file starts where the last moving fix of the previous
        /// one ended; it only grows, by 0.0001 degrees per moving fix.
        /// </summary>
        static double latitude = 45.4642;

        // A track file: one fix a second at these speeds (m/s), heading north from where the last
        // one ended while moving; seconds shifts every stamp (negative: fixes from the past).
        static string Track(IEnumerable<double> speeds, int seconds = 0)
        {
            var path = Path.Combine(Path.GetTempPath(), "jaldavex-track-" + Guid.NewGuid().ToString("N") + ".csv");
            // Each line holds the stamp offset, the latitude, a fixed longitude and the speed;
            // Track(Moving(2), -1500) writes stamps -1500 and -1499, each 0.0001 degrees further
            // north.
            File.WriteAllLines(path, speeds.Select((speed, i) =>
                string.Format(CultureInfo.InvariantCulture, "{0},{1:F6},9.190000,{2}", seconds + i, latitude += speed > 0 ? 0.0001 : 0, speed)));
            return "drive " + path;
        }

        /// <summary>
        /// 12 m/s is about 43 km/h, far above the 1.5 m/s walking case.
        /// </summary>
        static IEnumerable<double> Moving(int fixes) => Enumerable.Repeat(12.0, fixes);

        // Moving, then parked long enough (60 slow fixes) for the app to close the trip.
        static IEnumerable<double> Trip(int fixes) => Moving(fixes).Concat(Enumerable.Repeat(0.0, 60));

        // A new driver logged in with a first car, on the Home tab, the GPS listening.
        static Phone SignIn(Phone phone)
        {
            phone.Do("tap Inizia").LogIn(Phone.NewAccount()).AddFirstCar();
            // AddFirstCar ends on Home before the tabs have started the location service, so the
            // wait makes sure later track commands find the GPS listening.
            Assert.True(AndroidHost.WaitUntil(() => CrossGeolocator.Current.IsListening, TimeSpan.FromSeconds(5)));
            return phone;
        }

        // What the backend holds for today on the car in use, asked as DatiOggi asks it.
        static JObject Today(string method)
        {
            // Both bounds are today in yyyyMMdd, so only today's uploads count;
            // Session.CurrentUserCar must already be set, which SignIn's first car provides.
            var filters = new Dictionary<string, string>
            {
                { "VehicleUserId", Session.CurrentUserCar.Id.ToString() },
                { "dateFrom", DateTime.Now.ToString("yyyyMMdd") },
                { "dateTo", DateTime.Now.ToString("yyyyMMdd") }
            };
            var result = ServiceClient.GetData(Session.AUTH_TOKEN, method, new ParamsIn { strFilters = Session.OnStringHashtable(filters) }).Result;
            Assert.True(result.Status);
            return JObject.FromObject(result.Object);
        }

        static double KmToday() => (double)Today("GetInstantStatistics")["EsimatedKM"];

        [Fact]
        public void LaunchStartsTheLocationServiceClearsNotificationsAndTicksTheTimer()
        {
            var notifications = (NotificationManager)new Context().GetSystemService(Context.NotificationService);
            // Posted before launch under another id; the launch must clear it.
            notifications.Notify(7, new Notification { Title = "JaldaVex", Text = "vecchia" });
            using (var phone = new Phone())
            {
                int ticks = 0;
                // The timer only has to fire once within the six seconds checked below.
                MessagingCenter.Subscribe<object, object>(this, "MESSAGING_CENTER_TIMER_ELAPSED", (s, e) => ticks++);
                // The location service posts its notification asynchronously, hence the wait
                // rather than a direct lookup.
                Assert.True(AndroidHost.WaitUntil(() => notifications.Active.ContainsKey(973421462), TimeSpan.FromSeconds(5)));
                Assert.Equal("Pensa solo a guidare...", notifications.Active[973421462].Text);
                Assert.False(notifications.Active.ContainsKey(7));
                Assert.Contains("JaldaVex-ALL", CrossFirebasePushNotification.Current.SubscribedTopics);
                Assert.True(AndroidHost.WaitUntil(() => ticks > 0, TimeSpan.FromSeconds(6)));
            }
        }

        [Fact]
        public void LocationServiceListensOnStartAndSoftAndStopsOnStop()
        {
            using (var phone = new Phone())
            {
                // SignIn waits for the START that the tabs send; manual mode sends STOP, auto SOFT.
                SignIn(phone).Do("tap Profilo", "tap impostazioni.png", "tap switchMode", "tap Salva");
                Assert.False(CrossGeolocator.Current.IsListening);
                phone.Do("tap impostazioni.png", "tap switchMode", "tap Salva");
                Assert.True(CrossGeolocator.Current.IsListening);
                // The notification's stop action ends the service and its listening, for good.
                var notifications = (NotificationManager)new Context().GetSystemService(Context.NotificationService);
                // Sends the intent of the notification's first action straight to StartService, as
                // a tap on that action would.
                new Context().StartService(notifications.Active[973421462].Actions[0].Intent.Intent);
                Assert.True(AndroidHost.WaitUntil(() => !notifications.Active.ContainsKey(973421462), TimeSpan.FromSeconds(5)));
                Assert.False(CrossGeolocator.Current.IsListening);
                // Saving again without changing the mode must not bring the stopped service back.
                phone.Do("tap impostazioni.png", "tap Salva");
                Assert.False(CrossGeolocator.Current.IsListening);
            }
        }

        [Fact]
        public void FixesOlderThanTwentyMinutesDoNotReachTheTracker()
        {
            using (var phone = new Phone())
            {
                // The stamps lie 1500 s back, past twenty minutes, so none of the five fixes
                // starts a trip; half a second covers their 250 ms replay.
                SignIn(phone).Do(Track(Moving(5), -1500), "wait 0.5");
                Assert.Contains("=== MainPage", phone.Screen);
                // One current fix at the same speed is enough to lock the screen, so the earlier
                // ones were dropped, not too few.
                phone.Do(Track(Moving(1))).Sees("=== ScreenCover");
            }
        }

        [Fact]
        public void UrbanTripLocksTheScreenUploadsItsBatchesAndReturnsToTheTabs()
        {
            using (var phone = new Phone())
            {
                // This longer track needs up to 30 s before the lock screen gives way to the tabs.
                SignIn(phone).Do("drive urban-trip.csv").Sees("=== ScreenCover").Sees("schede:", 30);
                Assert.True(KmToday() > 2);
                // Every batch's accelerations were gentle: band A, the full score.
                Assert.Equal(100, (double)Today("GetStatistics")["ListStatistics"][0]["Score"][0], 3);
            }
        }

        [Fact]
        public void WalkingSpeedStartsNoTrip()
        {
            using (var phone = new Phone())
            {
                // 1.5 m/s, about 5.4 km/h, for ten fixes: the screen stays on MainPage and nothing
                // is uploaded.
                SignIn(phone).Do(Track(Enumerable.Repeat(1.5, 10)), "wait 0.5");
                Assert.Contains("=== MainPage", phone.Screen);
                Assert.Equal(0, KmToday());
            }
        }

        [Fact]
        public void TripClosedOfflineIsSentWithTheNextOne()
        {
            using (var phone = new Phone())
            {
                SignIn(phone);
                // Offline, the first trip still closes, but its upload cannot go out, so today's
                // km stay at zero.
                CrossConnectivity.Current.IsConnected = false;
                phone.Do(Track(Trip(10))).Sees("=== ScreenCover").Sees("schede:");
                Assert.Equal(0, KmToday());
                CrossConnectivity.Current.IsConnected = true;
                phone.Do(Track(Trip(10))).Sees("=== ScreenCover").Sees("schede:");
                // Each trip covers about 0.11 km; the second upload carries both.
                Assert.True(KmToday() > 0.15);
            }
        }

        [Fact]
        public void SwipesSwitchToPassengerAndBackToDriver()
        {
            using (var phone = new Phone())
            {
                // Two fast fixes bring up the lock screen, where the swipes are handled.
                SignIn(phone).Do(Track(Moving(2))).Sees("=== ScreenCover");
                // A left swipe asks for passenger mode; Annulla keeps the driver label.
                phone.Do("swipe SwipeLayout left").Sees("Vuoi passare alla modalità Passeggero?");
                phone.Do("tap Annulla").Sees("DriverLbl: Guidatore");
                phone.Do("swipe SwipeLayout left", "tap AcceptDriverBtn").Sees("DriverLbl: Passeggero");
                // In passenger mode the Filter overlay is drawn, and it goes away again in driver
                // mode.
                Assert.Contains("Filter: [riquadro]", phone.Screen);
                Assert.Equal(DrivingMode.Passenger, Session.DriverMode);
                phone.Do("swipe SwipeLayout right").Sees("Vuoi passare alla modalità a Guidatore?");
                phone.Do("tap AcceptDriverBtn").Sees("DriverLbl: Guidatore");
                Assert.DoesNotContain("Filter:", phone.Screen);
            }
        }

        [Fact]
        public void PassengerTripIsNotSent()
        {
            using (var phone = new Phone())
            {
                SignIn(phone).Do(Track(Moving(2))).Sees("=== ScreenCover");
                phone.Do("swipe SwipeLayout left", "tap AcceptDriverBtn").Sees("DriverLbl: Passeggero");
                // The 60 parked fixes close the trip and bring the tabs back, yet a passenger's
                // trip leaves no km on the backend.
                phone.Do(Track(Trip(10))).Sees("schede:");
                Assert.Equal(0, KmToday());
            }
        }

        [Fact]
        public void HardAccelerationShowsTheDangerOverlayAndBackStaysOnTheLockScreen()
        {
            using (var phone = new Phone())
            {
                SignIn(phone);
                // 5 to 9 m/s in a second: about 0.4 g, over the 0.3 g danger limit.
                phone.Do(Track(new[] { 5.0, 5, 5, 9 })).Sees("DangerLayout: [riquadro]");
                // On the lock screen back only prints a toast and stays where it is.
                Assert.Contains("[toast] Il menu è disabilitato durante la guida", phone.Prints("back"));
                Assert.Contains("=== ScreenCover", phone.Screen);
                Assert.Contains("si sbloccherà automaticamente dopo 300 secondi", phone.Screen);
            }
        }

        [Fact]
        public void GpsSilentPastTheLimitClosesTheTrip()
        {
            using (var phone = new Phone())
            {
                SignIn(phone).Do(Track(Moving(4))).Sees("=== ScreenCover");
                // Lowering Time_Last_Updated_Position to "1" makes the silence after the four
                // fixes exceed it without any parked sequence; 15 s leaves time for the check.
                Session.ApplicationParameters["Time_Last_Updated_Position"].Value = "1";
                phone.Sees("schede:", 15);
                // Above zero: the trip closed by the silence was uploaded.
                Assert.True(KmToday() > 0);
            }
        }

        [Fact]
        public void ShakeInManualModeStartsARecording()
        {
            using (var phone = new Phone())
            {
                // In automatic mode a shake leaves the screen unchanged.
                SignIn(phone).Do("shake");
                Assert.Contains("=== MainPage", phone.Screen);
                // Switches to manual mode; wait 3 gives the change time to take effect before the
                // shake.
                phone.Do("tap Profilo", "tap impostazioni.png", "tap switchMode", "tap Salva", "wait 3", "shake");
                phone.Sees("Vuoi iniziare a registrare la tua sessione di guida?");
                // Accepting starts the Tracker and the GPS with a toast and leaves ProfilePage in
                // front.
                Assert.Contains("[toast] JALDAVEX ha avviato il motore di rilevazione", phone.Prints("tap registrationBtn"));
                Assert.Contains("=== ProfilePage", phone.Screen);
                Assert.Equal(TrackerState.Working, Session.Tracker.CurrentState);
                Assert.True(CrossGeolocator.Current.IsListening);
            }
        }

        [Fact]
        public void ShakeOnLowBatteryExplainsTheEnergySaving()
        {
            using (var phone = new Phone())
            {
                SignIn(phone).Do("tap Profilo", "tap impostazioni.png", "tap switchMode", "tap Salva", "wait 3");
                // 20 % and discharging is under the limit, so the shake is answered with the
                // energy-saving notice.
                Battery(20, BatteryStatus.Discharging);
                phone.Do("shake").Sees("Risparmio energetico");
            }
        }

        [Fact]
        public void LowBatteryStopsDetectionWithANotice()
        {
            using (var phone = new Phone())
            {
                SignIn(phone);
                Battery(20, BatteryStatus.Discharging);
                // A single fix makes the battery check run; it stops both the Tracker and the GPS.
                phone.Do(Track(Moving(1))).Sees("Modalità automatica interrotta");
                Assert.False(CrossGeolocator.Current.IsListening);
                Assert.Equal(TrackerState.Stopped, Session.Tracker.CurrentState);
            }
        }

        [Fact]
        public void BatteryNearTheLimitWarnsOnceAndKeepsDetecting()
        {
            using (var phone = new Phone())
            {
                SignIn(phone);
                // 45 % is over the 40 % limit but within its 8-point warning margin.
                Battery(45, BatteryStatus.Discharging);
                // Collects everything printed across four fixes and the lock screen; the warning
                // must be on exactly one line, not once per fix.
                var printed = phone.Prints(() => phone.Do(Track(Moving(4))).Sees("=== ScreenCover").Do("wait 0.5"));
                Assert.Single(printed.Split('\n'), l => l.Contains("Collega il tuo smartphone all'alimentatore"));
            }
        }

        [Fact]
        public void LoginSendsTheWaitingPushTokenAndSubscribesTheTopics()
        {
            var nick = Phone.NewAccount();
            using (var phone = new Phone())
            {
                phone.Sees("=== TutorialPage");
                // The push token arrives on its own after launch, before any login.
                Assert.True(AndroidHost.WaitUntil(() => Session.FirabaseUserToken != null, TimeSpan.FromSeconds(5)));
                // Not sent yet: before the app logs in, the backend's user has no FCMDevice.
                Assert.Null(Phone.LogInElsewhere(nick).User.FCMDevice);
                phone.Do("tap Inizia").LogIn(nick).AddFirstCar().Do("wait 0.5");
                // After login and the first car, the backend holds the same token the phone
                // received.
                Assert.Equal(Session.FirabaseUserToken, Phone.LogInElsewhere(nick).User.FCMDevice);
                var topics = CrossFirebasePushNotification.Current.SubscribedTopics;
                // Beside JaldaVex-ALL from launch, the topics now include the user's Guid and the
                // Guid of their level.
                Assert.Contains(Session.ConnectedUser.Guid, topics);
                Assert.Contains(Session.ConnectedUser.Level.Guid, topics);
            }
        }
    }
}
