/*
 * This is the main tabbed page shown after sign-in. Its constructor checks the user's age, loads
 * the banner list from application parameters, and starts statistics evaluation and the push-token
 * upload. It then resets the push topics to the user's level, user and company, marks the session
 * as driving mode, listens for stop-registration messages and starts location tracking if
 * permission allows. The static properties wrap login values kept in the shared settings store.
 * While the page is shown, accelerometer readings feed a shake detector that offers to start a
 * driving session in manual mode. The async void helpers run without the constructor waiting for
 * them.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Net.Http;
using JaldaVex.Models;
using Plugin.Settings;
using Plugin.Settings.Abstractions;
using Newtonsoft.Json;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using JaldaVex.Views.popup;
using Plugin.Sensors;
using Plugin.FirebasePushNotification;
using JaldaVex.Services;
using Plugin.Permissions;
using Plugin.Permissions.Abstractions;
using Plugin.Geolocator;
using Rg.Plugins.Popup.Extensions;
using Plugin.LocalNotifications;

namespace JaldaVex.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TabbedPageBar : TabbedPage
    {
        /// <summary>
        /// Each property below reads and writes one key of the shared settings store, so values
        /// last across launches and are the same for every page instance.
        /// </summary>
        static ISettings appSettings
        {
            get
            {
                return CrossSettings.Current;
            }
        }

        public static string Username
        {
            // An unset key reads as an empty string.
            get { return appSettings.GetValueOrDefault("LOGIN_USERNAME", string.Empty); }
            set {
                appSettings.AddOrUpdateValue("LOGIN_USERNAME", value);
            }
        }

        public static string Password
        {
            get { return appSettings.GetValueOrDefault("LOGIN_PASSWORD", string.Empty); }
            set
            {
                appSettings.AddOrUpdateValue("LOGIN_PASSWORD", value);
            }
        }

        public static string UserStorage
        {
            get { return appSettings.GetValueOrDefault("LOGIN_USER", string.Empty); }
            set
            {
                appSettings.AddOrUpdateValue("LOGIN_USER", value);
            }
        }

        public static string ConnectedUser
        {
            // Unlike the other keys, an unset value reads as "{}", an empty JSON object, rather
            // than an empty string.
            get { return appSettings.GetValueOrDefault("LOGIN_CONNECTEDUSER", "{}"); }
            set
            {
                appSettings.AddOrUpdateValue("LOGIN_CONNECTEDUSER", value);
            }
        }

        public static string Token
        {
            get { return appSettings.GetValueOrDefault("LOGIN_TOKEN", string.Empty); }
            set
            {
                appSettings.AddOrUpdateValue("LOGIN_TOKEN", value);
            }
        }

        bool IsFromFacebook;
        /// <summary>
        /// Minimum gap, in milliseconds, between two readings that the shake detector compares.
        /// </summary>
        private const int ShakeDetectionTimeElapsed = 180;
        private const double ShakeThreshold = 500;
        /// <summary>
        /// While false, the next reading only stores a new baseline and is not compared.
        /// </summary>
        bool hasUpdated = false;
        DateTime lastUpdate = new DateTime();
        double last_x = 0.0;
        double last_y = 0.0;
        double last_z = 0.0;
        /// <summary>
        /// Starting at construction time means no shake popup can open in the first five seconds.
        /// </summary>
        DateTime lastPopupOpen = DateTime.Now;
        /// <summary>
        /// Subscription made in OnAppearing and released in OnDisappearing.
        /// </summary>
        IDisposable accelerometer;

        public TabbedPageBar (bool isFromFacebook = false)
        {
            InitializeComponent ();
            IsFromFacebook = isFromFacebook;
            CheckUserAge();
     

            // The parameter holds a JSON array of Banner objects, which is handed to the banner
            // manager.
            string list_banners = Session.ApplicationParameters["Banner_List_Images"].Value;
            List<Banner> bannerList = JsonConvert.DeserializeObject<List<Banner>>(list_banners);
            BannerManager.Instance.Setup(bannerList);
            evaluateStatistics();

            updateUserFirebaseToken();

            // Every level topic is dropped first, so after a level change the user stays
            // subscribed only to the current level's topic.
            if (Session.ListLevel != null)
            {
                foreach (var level in Session.ListLevel.ListItems)
                {
                    CrossFirebasePushNotification.Current.Unsubscribe(level.Guid);
                }
            }

            // Topics are named by guid, so the user gets messages for their level and for
            // themselves.
            if (Session.ConnectedUser != null && !string.IsNullOrEmpty(Session.ConnectedUser.Level.Guid) && !string.IsNullOrEmpty(Session.ConnectedUser.Guid))
            {
                CrossFirebasePushNotification.Current.Subscribe(Session.ConnectedUser.Level.Guid);
                CrossFirebasePushNotification.Current.Subscribe(Session.ConnectedUser.Guid);
            }

            // A company topic is used only for a company with a non-zero id and a name that is not
            // blank.
            if (Session.ConnectedUser.Company != null && Session.ConnectedUser.Company.Id != 0 && !string.IsNullOrEmpty(Session.ConnectedUser.Company.Name) && !string.IsNullOrWhiteSpace(Session.ConnectedUser.Company.Name))
            {
                CrossFirebasePushNotification.Current.Subscribe(Session.ConnectedUser.Company.Guid);
            }

            Session.DriverMode = DrivingMode.Driver;
            // Registers this page as the session's current tab page.
            Session.CurrentTabPage = this;

            MessagingCenter.Subscribe<object>(this, "MESSAGING_CENTER_LOCATION_STOP_REGISTRATION", (sender) =>
            {
                alertStopRegistration();
            });

            startTrackingIfNotYet();
        }

        /// <summary>
        /// Clears the stored login values. ConnectedUser is set to an empty string, so afterwards
        /// it reads as "" rather than the "{}" default.
        /// </summary>
        public void DeleteCredentials()
        {
            Username = string.Empty;
            Password = string.Empty;
            Token = string.Empty;
            UserStorage = string.Empty;
            ConnectedUser = string.Empty;
        }

        /// <summary>
        /// The year check compares calendar years only, so someone turning 80 later this year
        /// already counts. Any failure, such as a missing BirthDate making Value throw, is written
        /// to debug output and no popup appears.
        /// </summary>
        async private void CheckUserAge()
        {
            try
            {
                // Birth dates giving an age of 80 or more are taken as today, not given. The user
                // then falls under the under-age check below and gets the birthday popup; the
                // session keeps the stored date.
                DateTime birthDate = Session.ConnectedUser.BirthDate.Value;
                if (((DateTime.Now.Year - birthDate.Year) >= 80))
                {
                    birthDate = DateTime.Now;
                }

                if (!IsFromFacebook)
                {
                    // Users younger than 16 are asked to confirm their birth date. Facebook logins
                    // skip this.
                    if (birthDate > DateTime.Today.AddYears(-16))
                    {
                        await Navigation.PushPopupAsync(new JaldaVex.Views.popup.BirthDayPopup(true));
                    }
                }
            }
            catch (Exception ex)
            {
                Debug.WriteLine(ex.ToString());
            }
        }

        /// <summary>
        /// The popup appears only for a signed-in user when the energy-saving settings report too
        /// little charge. It is pushed on the UI thread whichever thread sent the message.
        /// </summary>
        private async void alertStopRegistration()
        {
            if (Session.ConnectedUser != null && Session.ConnectedUser.Id != 0 && !Session.UserSetting.HasEnoughCharge())
            {

                Device.BeginInvokeOnMainThread(async () =>
                {
                    await Navigation.PushPopupAsync(new InformationPopup("Modalità automatica interrotta", "JALDAVEX ha interrotto il motore di rilevazione dello stile di guida, in base alle impostazioni di risparmio energetico definite nel tuo profilo." + Environment.NewLine + Environment.NewLine + "Per riattivarlo, modifica le tue impostazioni."));
                });
            }
        }


        /// <summary>
        /// Shakes are looked for only when the tracker is neither Working nor Paused, so no session
        /// is being recorded, and a user is signed in.
        /// </summary>
        async void SensorValueChanged(Plugin.Sensors.MotionReading e)
        {
            if (Session.Tracker.CurrentState != TrackerState.Working &&
               Session.Tracker.CurrentState != TrackerState.Paused &&
               Session.ConnectedUser != null && Session.ConnectedUser.Id != 0)
            {
                double x = e.X;
                double y = e.Y;
                double z = e.Z;

                // iOS readings are multiplied by 9.81, standard gravity in m/s², before the
                // comparison below.
                if (Device.RuntimePlatform == "iOS")
                {
                    x *= 9.81;
                    y *= 9.81;
                    z *= 9.81;
                }

                DateTime curTime = DateTime.Now;

                if (!hasUpdated)
                {
                    hasUpdated = true;
                    lastUpdate = curTime;
                    last_x = x;
                    last_y = y;
                    last_z = z;
                }
                else
                {
                    // Readings that arrive within 180 ms of the last update are ignored, and the
                    // baseline is kept.
                    if ((curTime - lastUpdate).TotalMilliseconds > ShakeDetectionTimeElapsed)
                    {
                        float diffTime = (float)(curTime - lastUpdate).TotalMilliseconds;
                        lastUpdate = curTime;

                        // Signed change summed over the three axes, so opposite changes on
                        // different axes can cancel out.
                        double total = x + y + z - last_x - last_y - last_z;

                        // Example: a change of 20 over 200 ms gives 20 / 200 * 5000 = 500, which
                        // is not above the threshold. A change of 25 gives 625, which counts as a
                        // shake.
                        double speed = Math.Abs(total) / diffTime * 5000;

                        if (speed > ShakeThreshold)
                        {
                            // Resets detection so that the next reading starts a fresh baseline.
                            hasUpdated = false;

                            // At most one popup every five seconds, and only in manual mode.
                            // lastPopupOpen is set before awaiting, so shakes while the popup
                            // opens do not stack more popups.
                            if (DateTime.Now.Subtract(lastPopupOpen).TotalSeconds > 5 && Session.UserSetting.Mode == ModeType.Manual)
                            {
                                lastPopupOpen = DateTime.Now;
                                if (Session.UserSetting.HasEnoughCharge())
                                {
                                    await Navigation.PushPopupAsync(new InformationPopup("Modalità manuale", "Vuoi iniziare a registrare la tua sessione di guida?", false, MessageType.ShakeRegistration));
                                }
                                else
                                {
                                    await Navigation.PushPopupAsync(new InformationPopup("Risparmio energetico", "In base alle impostazioni di risparmio energetico definite nel tuo profilo, non è possibile avviare il motore di rilevazione dello stile di guida." + Environment.NewLine + Environment.NewLine + "Modifica le tue impostazioni e riprova.", false, MessageType.ShakeError));
                                }
                            }
                        }

                        // The baseline moves forward after every compared interval, whether or not
                        // a shake was found.
                        last_x = x;
                        last_y = y;
                        last_z = z;
                    }
                }
            }
        }

        async void downloadBanners(List<Banner> banners)
        {

            foreach (Banner banner in banners)
            {
                HttpClient httpClient = new HttpClient();
                var contents = await httpClient.GetAsync(new Uri(banner.ImageUrl));
            }
        }

        /// <summary>
        /// Tracking and registration start only if location permission is already granted and
        /// geolocation is supported, available and enabled. On Android a missing permission is
        /// requested, but this call does not start tracking in either outcome.
        /// </summary>
        async void startTrackingIfNotYet()
        {
            if (CrossPermissions.IsSupported)
            {
                var permission = await CrossPermissions.Current.CheckPermissionStatusAsync(Permission.Location);

                if (permission == PermissionStatus.Granted && CrossGeolocator.IsSupported && CrossGeolocator.Current.IsGeolocationAvailable && CrossGeolocator.Current.IsGeolocationEnabled)
                {
                    Session.Tracker.Initialize();
                    Session.Registration.StartRegistration();
                }
                else
                {
                    if (Device.RuntimePlatform == Device.Android)
                    {
                        var resultLocation = await CrossPermissions.Current.RequestPermissionsAsync(Permission.Location);
                        if (resultLocation.Where(x => x.Key == Permission.Location).FirstOrDefault().Value != PermissionStatus.Granted)
                        {
                            return;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returning true consumes the back button, so the hardware back key does not leave this
        /// page.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            return true;
        }

        /// <summary>
        /// When a push token is known, it is stored on the connected user, and the whole user is
        /// sent as a UserClient UpsertEntity call with the session's auth token. Errors are
        /// swallowed.
        /// </summary>
        async void updateUserFirebaseToken()
        {
            if (!string.IsNullOrEmpty(Session.FirabaseUserToken))
            {
                try
                {
                    Session.ConnectedUser.FCMDevice = Session.FirabaseUserToken;
                    ParamsIn param = new ParamsIn
                    {
                        EntityName = "UserClient",
                        EntityJson = Session.ConnectedUser
                    };

                    WSResult result = await ServiceClient.SendData(Session.AUTH_TOKEN, "UpsertEntity", param);
                    if (result.Status)
                    {
                    }

                }
                catch
                {
                }

            }
        }

        /// <summary>
        /// The custom statistics are evaluated only after the last-week statistics finish.
        /// </summary>
        async void evaluateStatistics()
        {
            await StatisticsLastWeek.Instance.Evaluate();
            await StatisticsCustom.Instance.Evaluate();
        }
        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Shakes are read while this page is shown.
            accelerometer = CrossSensors.Accelerometer.WhenReadingTaken().Subscribe((Plugin.Sensors.MotionReading e) =>
            {
                SensorValueChanged(e);
            });
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            // The null check covers disappearing when no subscription has been made.
            accelerometer?.Dispose();
        }

    }
}
