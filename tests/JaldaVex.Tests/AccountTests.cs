/*
 * Drives the account screens end to end through Phone: each test gets an account from
 * Phone.NewAccount, the sign-up form or the Facebook button, walks the screens by their control
 * names with Do and Sees, and then reads the stored user back from Phone.Backend.S. Phone.Backend
 * and its Parameters are static and shared by every test, so a test that changes a parameter, the
 * connectivity flag or an environment variable puts it back in a finally block. Phone.Settings is
 * the path of the app's local settings file. Handing it to new Phone(settings) after the first
 * Phone is disposed is how these tests restart the app with whatever login it saved.
 */
using System;
using System.IO;
using System.Linq;
using JaldaVex.Backend;
using JaldaVex.Services;
using Plugin.Connectivity;
using Xunit;

namespace JaldaVex.Tests
{
    // Issue 7: sign up, log in, profile, settings, log out (jobs 2-9, 37, 40-45, D2).
    public class AccountTests
    {
        /// <summary>
        /// Logs an existing account in, adds the first car that a new account is asked for (the
        /// ChargeCar screen in SignUpThenLogIn), and opens Profilo, where the profile and settings
        /// tests begin.
        /// </summary>
        static Phone Home(string nick)
        {
            return new Phone().Do("tap Inizia").LogIn(nick).AddFirstCar().Do("tap Profilo");
        }

        // Job 4 with this identity given to the Facebook stand-in, up to consenting (a first login asks for it).
        static Phone FacebookLogIn(Phone phone, string email, bool consent = true)
        {
            // The Facebook identity is passed through an environment variable. The finally block
            // clears it even if a step fails, so a later tap of the Facebook button finds no
            // identity; FacebookLoginAsksConsentOnlyWithAnIdentity depends on that.
            Environment.SetEnvironmentVariable("JALDAVEX_FACEBOOK_USER", email);
            try
            {
                phone.Do("tap btFacebookLogin");
                // With consent false the phone is returned right after the tap. This is for an
                // identity that already consented and expects some other screen next, such as the
                // BirthDayPopup in AFacebookPlaceholderEmailBecomesTheFacebookOne.
                return consent ? phone.Sees("Hai effettuato l'accesso con Facebook").Do("tap AcceptBtn") : phone;
            }
            finally
            {
                Environment.SetEnvironmentVariable("JALDAVEX_FACEBOOK_USER", null);
            }
        }

        // Jobs 4 and 10 for a new Facebook identity; ends on the Profilo tab.
        static Phone FacebookHome(string email) => FacebookLogIn(new Phone().Do("tap Inizia"), email).AddFirstCar().Do("tap Profilo");

        /// <summary>
        /// Single throws unless exactly one stored user has the nickname, so each lookup also
        /// checks that the nickname is unique in the shared backend.
        /// </summary>
        static User Stored(string nick) => Phone.Backend.S.Users.Single(u => u.Nickname == nick);

        [Fact]
        public void SignUpThenLogIn()
        {
            // A nickname from the time of day, for example s143205, which also serves as the local
            // part of the email address.
            var nick = "s" + DateTime.Now.ToString("HHmmss");
            using (var phone = new Phone())
            {
                phone.Do("tap Inizia", "tap btRegister", "set nameEntry Mario", "set surnameEntry Rossi", "set emailEntry " + nick + "@example.it");
                // 'segreta' has no digit and gets the 'almeno 6 caratteri' hint; 'segreta1' on the
                // next line is accepted.
                phone.Do("set passwordEntry segreta").Sees("almeno 6 caratteri");
                phone.Do("set passwordEntry segreta1", "set confirmPasswordEntry segreta1", "set nicknameEntry " + nick, "set BirthdayPicker 1990-05-12");
                // A password changed after its confirmation no longer matches it.
                phone.Do("set passwordEntry segreta2", "tap signUpBtn").Sees("Non hai indicato tutte le informazioni richieste.");
                // Once the password matches its confirmation again, sign-up goes through a confirm
                // popup and then the GDPR popup. Accepting that popup is what the
                // InformationPrivacy assertion checks after the Phone is disposed.
                phone.Do("set passwordEntry segreta1", "tap signUpBtn");
                phone.Sees("=== ConfirmSignUpPopup").Do("tap ConfirmBtn").Sees("=== GDPRPopup").Do("tap AcceptBtn");
                phone.Sees("Registrazione avvenuta con successo").Do("tap chiudi").LogIn(nick).Sees("=== ChargeCar");
            }
            Assert.True(Stored(nick).InformationPrivacy);
        }

        [Fact]
        public void WrongPasswordIsRefusedAndAStoredLoginComesBack()
        {
            var nick = Phone.NewAccount();
            string settings;
            using (var phone = new Phone())
            {
                // The settings path is taken before any login. The second Phone reads the same
                // file, so only a login saved by this session can bring it straight to ChargeCar.
                settings = phone.Settings;
                phone.Do("tap Inizia").LogIn(nick, "sbagliata1").Sees("Verifica le tue credenziali");
                phone.LogIn(nick).Sees("=== ChargeCar");
            }
            using (var again = new Phone(settings))
                again.Sees("=== ChargeCar");
        }

        [Fact]
        public void ProcessStartRestoresTheLoginAndSendsThePushToken()
        {
            var nick = Phone.NewAccount();
            string settings;
            using (var phone = new Phone())
            {
                settings = phone.Settings;
                phone.Do("tap Inizia").LogIn(nick).AddFirstCar();
            }
            // Clearing the stored push token first means that only a fresh send made when the
            // restarted process starts can fill it again.
            Stored(nick).FCMDevice = null;
            using (var again = new Phone(settings))
            {
                again.Sees("=== MainPage");
                // The token arrives asynchronously, so the test polls for up to 5 s instead of
                // reading it once. It must then equal the token in the restarted session.
                Assert.True(Android.App.AndroidHost.WaitUntil(() => Stored(nick).FCMDevice != null, TimeSpan.FromSeconds(5)));
                Assert.Equal(Session.ConnectedUser.FCMDevice, Stored(nick).FCMDevice);
            }
        }

        [Fact]
        public void FacebookLoginAsksConsentOnlyWithAnIdentity()
        {
            using (var phone = new Phone())
            {
                // With no identity set, the Facebook button leaves the user on the form with the
                // username-and-password prompt. Only after that is an identity given and consent
                // asked.
                phone.Do("tap Inizia", "tap btFacebookLogin").Sees("Inserisci username e password");
                FacebookLogIn(phone, "fb" + DateTime.Now.Ticks + "@example.it").Sees("=== ChargeCar");
            }
        }

        [Fact]
        public void AFacebookPlaceholderEmailBecomesTheFacebookOne()
        {
            // The tick count makes the address unique for each run.
            var email = "fb" + DateTime.Now.Ticks + "@example.it";
            FacebookHome(email).Dispose();
            var user = Phone.Backend.S.Users.Single(u => u.Email == email);
            // user is the stored object itself. The test overwrites its email with the user code
            // at nomail.it, and the assertion after the second login reads the backend's change on
            // that same object.
            user.Email = user.Code + "@nomail.it";
            using (var phone = new Phone())
                FacebookLogIn(phone.Do("tap Inizia"), email, consent: false).Sees("=== BirthDayPopup");
            Assert.Equal(email, user.Email);
        }

        [Fact]
        public void AMissingParameterAfterLoginBringsTheFormBack()
        {
            var nick = Phone.NewAccount();
            // Parameters is the backend's shared dictionary. Removing the key affects every Phone
            // until the finally block puts the saved value back.
            var parameters = Phone.Backend.Parameters;
            var range = parameters["Range_Km_Ore"];
            parameters.Remove("Range_Km_Ore");
            try
            {
                using (var phone = new Phone())
                    phone.Do("tap Inizia").LogIn(nick).Sees("Errore imprevisto").Sees("* loginBtn");
            }
            finally
            {
                parameters["Range_Km_Ore"] = range;
            }
        }

        [Fact]
        public void AnOldVersionStopsAtTheUpdatePopup()
        {
            var nick = Phone.NewAccount();
            var parameters = Phone.Backend.Parameters;
            var version = parameters["Check_Min_Version"];
            // with makes a changed copy whose Value is 4, so the app counts as too old. The
            // untouched original is kept for the restore.
            parameters["Check_Min_Version"] = version with { Value = "4" };
            try
            {
                using (var phone = new Phone())
                {
                    // Tapping Update and closing the popup still leaves UpdateBtn on screen, so
                    // the app cannot be passed.
                    phone.Do("tap Inizia").LogIn(nick).Sees("=== VersionPopup").Do("tap Update", "tap chiudi").Sees("* UpdateBtn");
                }
            }
            finally
            {
                parameters["Check_Min_Version"] = version;
            }
        }

        [Fact]
        public void DecliningPrivacyAtLoginLogsOutAndAcceptingGoesOn()
        {
            // privacy: false creates an account without privacy consent, so every login stops at
            // the GDPR popup until it is accepted.
            var nick = Phone.NewAccount(privacy: false);
            using (var phone = new Phone())
            {
                // Declining with DeleteBtn logs out to LoginPage. The next login asks again, and
                // accepting reaches ChargeCar and stores the consent checked below.
                phone.Do("tap Inizia").LogIn(nick).Sees("=== GDPRPopup").Do("tap DeleteBtn").Sees("=== LoginPage");
                phone.LogIn(nick).Sees("=== GDPRPopup").Do("tap AcceptBtn").Sees("=== ChargeCar");
            }
            Assert.True(Stored(nick).InformationPrivacy);
        }

        [Fact]
        public void LostPasswordMailsOnlyAKnownAddress()
        {
            var nick = Phone.NewAccount();
            using (var phone = new Phone())
            {
                // An unknown address stays on the form with 'Email non registrata'. A known
                // address returns to LoginPage and leaves a mail to that address in the backend
                // outbox.
                phone.Do("tap Inizia", "tap lostPasswordLbl", "set emailEntry nessuno@example.it", "tap btSend").Sees("Email non registrata");
                phone.Do("set emailEntry " + nick + "@example.it", "tap btSend").Sees("=== LoginPage");
            }
            Assert.Contains(Phone.Backend.S.Outbox, m => m.MailTo == nick + "@example.it");
        }

        [Fact]
        public void TooOldABirthDateAsksToConfirmItAndCancelLogsOut()
        {
            // A birth year of 1930 does not stop the first session from adding a car. Only the
            // restart from the saved settings shows BirthDayPopup, and Annulla there logs out.
            var nick = Phone.NewAccount(bornIn: 1930);
            string settings;
            using (var phone = new Phone())
            {
                settings = phone.Settings;
                phone.Do("tap Inizia").LogIn(nick).AddFirstCar();
            }
            using (var again = new Phone(settings))
                again.Sees("=== BirthDayPopup").Do("tap Annulla").Sees("=== LoginPage");
        }

        [Fact]
        public void EditProfileRefusesUnderSixteenAndSavesTheRest()
        {
            var nick = Phone.NewAccount();
            using (var phone = Home(nick))
            {
                // A 2015 birth date is under sixteen and refused. IsConnected is set on the shared
                // connectivity object, so the finally block turns it back on for the tests that
                // follow.
                phone.Do("tap profilo.png", "set BirthdayPicker 2015-01-01", "tap ConfirmBtn").Sees("più di 16 anni");
                CrossConnectivity.Current.IsConnected = false;
                try
                {
                    phone.Do("tap ConfirmBtn").Sees("Connessione Internet assente");
                }
                finally
                {
                    CrossConnectivity.Current.IsConnected = true;
                }
                // The birth date and the license picker are saved together, and the assertions
                // after the Phone is disposed read both back from the backend.
                phone.Do("set BirthdayPicker 1985-02-03", "set LicensePicker 50", "tap ConfirmBtn").Sees("aggiornato con successo");
            }
            Assert.Equal(2006, Stored(nick).YearPatentRelease);
            Assert.Equal(new DateTime(1985, 2, 3), Stored(nick).BirthDate.Value.Date);
        }

        [Fact]
        public void AFacebookUserWithoutBirthDateEditsTheProfile()
        {
            var email = "fb" + DateTime.Now.Ticks + "@example.it";
            using (var phone = FacebookHome(email))
            {
                // A user who has no birth date yet sees today's date already set in the picker.
                phone.Do("tap profilo.png").Sees("BirthdayPicker: [data] " + DateTime.Today.ToString("yyyy-MM-dd"));
                phone.Do("set BirthdayPicker 1985-02-03", "tap ConfirmBtn").Sees("aggiornato con successo");
            }
            Assert.Equal(new DateTime(1985, 2, 3), Phone.Backend.S.Users.Single(u => u.Email == email).BirthDate.Value.Date);
        }

        [Fact]
        public void ARestartedFacebookUserStillEditsAsAFacebookUser()
        {
            string settings;
            // The Phone from FacebookHome is disposed straight away; only its settings path is
            // kept for the restart.
            using (var phone = FacebookHome("fb" + DateTime.Now.Ticks + "@example.it"))
                settings = phone.Settings;
            // No birth date given yet: the start asks for one, and the editor offers the nickname to choose.
            using (var again = new Phone(settings))
                again.Sees("=== BirthDayPopup").Do("tap AcceptBtn").Sees("=== ModifyProfilePopup").Sees("nicknameEntry");
        }

        // Job 38: each photo taken in the popup becomes the profile picture; the car keeps none.
        [Fact]
        public void EveryPhotoOfTheProfilePopupIsTheProfilePicture()
        {
            var nick = Phone.NewAccount();
            using (var phone = Home(nick))
            {
                // Two uploads in a row, with 'back' returning to the popup's choices between them.
                // The stored Image must change from the gallery photo to the camera photo.
                phone.Do("tap ProfileImage", "photo " + VehicleTests.Photo(300), "tap GalleryImg").Sees("Foto caricata!");
                var first = Stored(nick).Image;
                phone.Do("back", "photo " + VehicleTests.Photo(400), "tap CameraImg").Sees("Foto caricata!");
                Assert.NotEqual(first, Stored(nick).Image);
            }
            Assert.Empty(Phone.Backend.S.VehicleUsers.Single(v => v.UserId == Stored(nick).Id).Images);
        }

        [Fact]
        public void ChangePasswordNeedsAMatchingConfirmation()
        {
            var nick = Phone.NewAccount();
            using (var phone = Home(nick))
            {
                // The mismatch between nuova12 and nuova13 is refused on the phone. The second tap
                // with matching values changes the password, which Store.Verify then checks
                // against the stored hash.
                phone.Do("tap password.png", "set entryOldPass segreta1", "set entryNewPass nuova12", "set entryCheckNewPass nuova13", "tap ChangePswBtn").Sees("non coincidono");
                phone.Do("set entryCheckNewPass nuova12", "tap ChangePswBtn").Sees("Password cambiata con successo");
            }
            Assert.True(Store.Verify("nuova12", Stored(nick).PasswordHash));
        }

        [Fact]
        public void SettingsAreKeptAndTheGuideOpens()
        {
            var nick = Phone.NewAccount();
            using (var phone = Home(nick))
            {
                phone.Do("tap impostazioni.png", "tap Consulta la guida").Sees("=== TutorialPage").Do("tap Chiudi").Sees("=== ProfilePage");
                phone.Do("tap impostazioni.png", "set slider 50", "tap switchMode", "tap Salva").Sees("=== ProfilePage");
                // The file is read as raw text. The escaped quotes show the settings are kept as a
                // JSON string inside the file: the slider's 50, Charging true, and Mode 1 from the
                // tapped switch.
                Assert.Contains("{\\\"LevelBattery\\\":50.0,\\\"Charging\\\":true,\\\"Mode\\\":1}", File.ReadAllText(phone.Settings));
            }
        }

        [Fact]
        public void MarketingConsentIsSaved()
        {
            var nick = Phone.NewAccount();
            using (var phone = Home(nick))
            {
                // Marketing consent is confirmed while the session is still valid, so this change
                // reaches the server.
                phone.Do("tap impostazioni.png", "tap Privacy e Condizioni Generali", "tap MarketingGDPR", "tap ConfirmButton").Sees("=== Setting");
                // A change the server refuses stays out of the session.
                Assert.True(ServiceClient.SendData(Session.AUTH_TOKEN, "LogoutUser").Result.Status);
                // After LogoutUser the newsletter change is refused and PrivacyPopup stays open.
                // 'wait 1' gives the refused call time to finish, and AndroidHost.Run then reads
                // the session value on the app's side.
                phone.Do("tap Privacy e Condizioni Generali", "tap NewsetterGDPR", "tap ConfirmButton", "wait 1").Sees("=== PrivacyPopup");
                Assert.False(Android.App.AndroidHost.Run(() => Session.ConnectedUser.NewsletterPrivacy));
            }
            Assert.True(Stored(nick).MarketingPrivacy);
        }

        [Fact]
        public void DeleteAccountNeedsTheUserCode()
        {
            var nick = Phone.NewAccount();
            using (var phone = Home(nick))
            {
                // The code is read from the backend before deletion. 'XX' keeps PrivacyPopup open,
                // and accepting the lowercase form shows that the code check ignores case.
                var code = Stored(nick).Code;
                phone.Do("tap profilo.png", "tap DeleteAccount", "set codeEntry XX", "tap ConfirmButton").Sees("=== PrivacyPopup");
                phone.Do("set codeEntry " + code.ToLower(), "tap ConfirmButton").Sees("=== LoginPage");
                // The deletion itself must not show the credentials error. It appears only when
                // the next login tries the removed account.
                Assert.DoesNotContain("Verifica le tue credenziali", phone.Screen);
                phone.LogIn(nick).Sees("Verifica le tue credenziali");
            }
            Assert.DoesNotContain(Phone.Backend.S.Users, u => u.Nickname == nick);
        }

        [Fact]
        public void LogOutForgetsTheStoredLogin()
        {
            var nick = Phone.NewAccount();
            string settings;
            using (var phone = Home(nick))
            {
                settings = phone.Settings;
                // 'No' keeps ProfilePage; 'Sì' logs out to LoginPage.
                phone.Do("tap logout.png", "tap No").Sees("=== ProfilePage").Do("tap logout.png", "tap Sì").Sees("=== LoginPage");
                // A banner tick after the pages that listened to it are gone (as MainApplication's timer sends it).
                Xamarin.Forms.MessagingCenter.Send<object, object>(Session.Registration, LocalSettings.MESSAGING_CENTER_TIMER_ELAPSED, null);
                phone.Sees("=== LoginPage");
            }
            // A new Phone on the same settings file opens on LoginPage, so logging out also
            // removed the saved login.
            using (var again = new Phone(settings))
                again.Sees("=== LoginPage");
        }
    }
}
