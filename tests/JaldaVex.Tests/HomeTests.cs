/*
 * Checks the statistics tabs against a fixed set of drivers. WeekOfDrivers uploads their trips
 * once as an xUnit class fixture, and each test logs in as one of them and reads the Home, Oggi or
 * Profilo tab. All dates count from the current week's Monday, so the same trips fall last week,
 * two weeks ago or today whenever the tests run. Other accounts in the shared backend can enter
 * the same ranking, so the ranking test compares positions and totals between drivers instead of
 * expecting exact totals.
 */
using System;
using System.Globalization;
using System.Linq;
using Android.App;
using JaldaVex.Models;
using JaldaVex.Services;
using Xunit;

namespace JaldaVex.Tests
{
    // Drivers whose trips were uploaded as the Tracker sends them (DataCollectionClient), stamped last
    // week, two weeks ago or today; the backend computes the statistics the Home, Oggi and Profilo tabs show.
    public class WeekOfDrivers
    {
        /// <summary>
        /// DayOfWeek numbers Sunday as 0, so (day + 6) % 7 is the number of days since Monday: 2 on
        /// a Wednesday (3), 6 on a Sunday (0).
        /// </summary>
        public static readonly DateTime Monday = DateTime.Today.AddDays(-(((int)DateTime.Today.DayOfWeek + 6) % 7));
        public static readonly DateTime LastWeek = Monday.AddDays(-7), TwoWeeksAgo = Monday.AddDays(-14);
        public readonly string Best, Twin, Mixed, Newcomer, BestCode;

        public WeekOfDrivers()
        {
            double[] gentle = { 1, 0, 0, 0 }, sporty = { 0, 0, 1, 0 };
            // Scores from the bands' weights (100, 75, 40, 0): 100 over 800 km, and 40 the week before.
            Best = Driver(13, out BestCode, (LastWeek.AddDays(1), 800, 36000, gentle), (TwoWeeksAgo.AddDays(1), 50, 3600, sporty));
            // Also 100 over fewer km: a tie; today 150 km in 4 h.
            Twin = Driver(1, out _, (LastWeek.AddDays(2), 100, 7200, gentle), (DateTime.Today, 150, 14400, gentle));
            // Km-weighted (10 x 100 + 30 x 40) / 40 = 55; today 7 + 5 km in 4000 s.
            Mixed = Driver(8, out _, (LastWeek.AddDays(3), 10, 900, gentle), (LastWeek.AddDays(4), 30, 2700, sporty),
                (DateTime.Today, 7, 2000, gentle), (DateTime.Today, 5, 2000, gentle));
            // A driver with no trips, for the tests of empty tabs.
            Newcomer = Driver(15, out _);
        }

        /// <summary>
        /// Each tuple is one trip: its start, its km, its seconds and its four band counts.
        /// </summary>
        static string Driver(long vehicleId, out string code, params (DateTime At, double Km, int Seconds, double[] Accs)[] trips)
        {
            // vehicleId chooses the driver's car; the returned car id is the one the trips are
            // uploaded for.
            var user = Phone.Driver(vehicleId, out var car);
            code = user.User.Code;
            foreach (var trip in trips)
                Phone.Upload(user.Guid, car, trip.At, trip.Km, trip.Seconds, trip.Accs);
            // The nickname is what the tests log in with.
            return user.User.Nickname;
        }
    }

    // Jobs 19-25, 28 and 29: the Home, Oggi and Profilo tabs, and the rules the backend computes for them.
    public class HomeTests : IClassFixture<WeekOfDrivers>
    {
        readonly WeekOfDrivers week;

        public HomeTests(WeekOfDrivers week) => this.week = week;

        static Phone Home(string nick)
        {
            // Every fixture driver already has a car, so MainPage is expected right after login.
            return new Phone().Do("tap Inizia").LogIn(nick).Sees("=== MainPage");
        }

        /// <summary>
        /// The invariant culture keeps the slashes of dd/MM/yyyy, because '/' in a format string is
        /// the culture's own date separator.
        /// </summary>
        static string Label(DateTime monday) => "Settimana: " + monday.ToString("dd/MM/yyyy", CultureInfo.InvariantCulture);

        [Fact]
        public void TodaySumsTheDaysTripsIntoBands()
        {
            // Mixed drove 7 + 5 = 12 km in 4000 s today, about 1.1 h, which falls in the 10 - 50
            // km and 1 - 2 h bands.
            using (var phone = Home(week.Mixed))
                phone.Do("tap Oggi").Sees("EstimatedKMLbl: 10 - 50 Km").Sees("TempoLbl: 1 - 2 ore");
        }

        [Fact]
        public void TodayPastTheLastBoundShowsOltre()
        {
            // Twin drove 150 km in 14400 s (4 h) today, past the last bounds of 100 km and 3 h.
            using (var phone = Home(week.Twin))
                phone.Do("tap Oggi").Sees("EstimatedKMLbl: oltre 100 Km").Sees("TempoLbl: oltre 3 ore");
        }

        [Fact]
        public void WithoutTripsEveryTabSaysSo()
        {
            using (var phone = Home(week.Newcomer))
            {
                phone.Sees("Macina chilometri").Sees("La tua posizione sarà aggiornata ogni settimana!")
                    .Sees("WeeklySummaryLbl: Continua ad usare JALDAVEX");
                // With no trips there is no ranking frame at all.
                Assert.DoesNotContain("yesPositionFrame", phone.Screen);
                phone.Do("tap Oggi").Sees("EstimatedKMLbl: Dati non disponibili").Sees("TempoLbl: Dati non disponibili");
                phone.Do("tap Profilo").Sees("ScoreLbl: Dati non disponibili").Sees("ProflidiGuida: Principiante");
            }
        }

        [Fact]
        public void AccuracyNoteOnceDismissedStaysHidden()
        {
            string settings;
            using (var phone = Home(week.Newcomer))
            {
                settings = phone.Settings;
                // Dismissing the note leaves only the info icon. The restart below uses the same
                // settings file to check that the dismissal was saved.
                phone.Do("tap Oggi").Sees("INFORMAZIONI").Do("tap delete_blue.png").Sees("InfoImage");
                Assert.DoesNotContain("INFORMAZIONI", phone.Screen);
                phone.Do("tap InfoImage").Sees("=== InformationPopup").Sees("TitleLbl: Informazioni").Do("tap Chiudi").Sees("=== DatiOggi");
            }
            using (var again = new Phone(settings))
            {
                again.Sees("=== MainPage").Do("tap Oggi").Sees("InfoImage");
                Assert.DoesNotContain("INFORMAZIONI", again.Screen);
            }
        }

        // "N / M": the position and how many drivers were ranked last week.
        static int[] Ranking(Phone phone) =>
            phone.Screen.Split('\n').First(l => l.Contains("yesPositionFrame:")).Split(':')[1].Split('/').Select(n => int.Parse(n.Replace(".", ""))).ToArray();

        // Ties share a rank and a lower score ranks lower.
        [Fact]
        public void WeeklyRankingIsByScoreWithTiesSharingARank()
        {
            int[] twin, mixed;
            using (var phone = Home(week.Twin))
                twin = Ranking(phone.Sees("yesPositionFrame: 1 / "));
            using (var phone = Home(week.Mixed))
                mixed = Ranking(phone.Sees("labelPoints: 55").Sees("yesPositionFrame: "));
            Assert.Equal(twin[1], mixed[1]);
            Assert.InRange(mixed[0], 3, mixed[1]);
        }

        [Fact]
        public void HistoryPagesThroughTheWeeks()
        {
            using (var phone = Home(week.Best))
            {
                // The history opens on last week, with no left arrow. The right arrow goes back to
                // two weeks ago, where the sporty trip scored 40 and no earlier week follows.
                phone.Sees(Label(WeekOfDrivers.LastWeek)).Sees("labelPoints: 100").Sees("imageThumbs: [immagine] thumbs_up.png");
                Assert.DoesNotContain("imageLeftArrowPosition", phone.Screen);
                phone.Do("tap imageRightArrowPosition").Sees(Label(WeekOfDrivers.TwoWeeksAgo)).Sees("labelPoints: 40");
                Assert.DoesNotContain("imageRightArrowPosition", phone.Screen);
                phone.Do("tap imageLeftArrowPosition").Sees(Label(WeekOfDrivers.LastWeek)).Sees("labelPosition: 1");
            }
        }

        [Fact]
        public void TopTenShowsDriversAndCarsAndExpands()
        {
            using (var phone = Home(week.Best))
            {
                // The first row of the top ten has the gold circle, the driver's shortened
                // surname, and the car's make and model.
                phone.Sees("[0]   PositionCircleImg: [immagine] circle_gold.png").Sees("[0]   B.").Sees("[0]   Toyota").Sees("[0]   Yaris");
                phone.Do("tap ExpandListImage").Sees("ExpandImg: [immagine] up_arrow_white.png");
                phone.Do("tap ExpandListImage").Sees("ExpandImg: [immagine] down_arrow_white.png");
            }
        }

        [Fact]
        public void WeeklyTipSummaryAndFuelOfTheCarInUse()
        {
            using (var phone = Home(week.Best))
                phone.Sees("800,0 km, 10 h 00 min di guida, punteggio 100, posizione 1.")
                    .Sees("lbWeeklySuggestion: Complimenti!").Sees("lbWeeklyFuel: Consumi ottimali");
        }

        [Fact]
        public void ChallengeOpensItsPopupAndPage()
        {
            using (var phone = Home(week.Newcomer))
            {
                // Annulla closes the popup. The second opening goes on to the link tap, whose
                // printed output must contain the challenge link.
                phone.Do("tap btnSocialChallange").Sees("=== ChallengePopup").Sees("sfida i tuoi amici").Do("tap Annulla").Sees("=== MainPage");
                var printed = phone.Do("tap btnSocialChallange").Sees("=== ChallengePopup").Prints("tap LinkChallenge");
                Assert.Contains("[link] https://jaldavex.example/sfida", printed);
                // Confirming opens the same address in WebViewPage.
                phone.Do("tap ConfirmButton").Sees("=== WebViewPage").Sees("[web] https://jaldavex.example/sfida");
                phone.Do("tap CloseBtn").Sees("=== MainPage");
            }
        }

        // The banners rotate on MainApplication's 5 s timer; each tab's banner opens the one shown.
        [Fact]
        public void BannersRotateAndOpenTheirLinks()
        {
            using (var phone = Home(week.Newcomer))
            {
                void Rotates()
                {
                    // The banner position is read on the app's side. The 6 s wait covers one 5 s
                    // tick of the timer and a little more.
                    var shown = AndroidHost.Run(() => BannerManager.Instance.CurrentPosition);
                    Assert.True(AndroidHost.WaitUntil(() => BannerManager.Instance.CurrentPosition != shown, TimeSpan.FromSeconds(6)));
                }
                // Each banner tap must print exactly one link line; Single fails if there are none
                // or several.
                string Link(params string[] commands) => phone.Prints(commands).Split('\n').Single(l => l.StartsWith("[link] https://jaldavex.example/"));
                Rotates();
                var first = Link("tap imageBanner");
                Rotates();
                // After another rotation, the banner on Oggi opens a different link from the one
                // Home opened.
                Assert.NotEqual(first, Link("tap Oggi", "tap imageBanner"));
                Link("tap Profilo", "tap imageBanner");
                Link("tap Auto", "tap imageBanner");
            }
        }

        [Fact]
        public void ProfileShowsNameLevelCodeAndWeeklyScore()
        {
            // Best's 100 shows the Campione level next to the name, the nickname and the user
            // code.
            using (var phone = Home(week.Best))
                phone.Do("tap Profilo").Sees("nameLastnameLabel: Anna Bianchi").Sees("NicknameLabel: " + week.Best)
                    .Sees("ProflidiGuida: Campione").Sees("codeLabel: " + week.BestCode).Sees("ScoreLbl: 100");
        }
    }
}
