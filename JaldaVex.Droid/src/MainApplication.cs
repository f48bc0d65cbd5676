/*
 * Process-wide Android application object that runs before any activity. It keeps the saved login,
 * server choice and user settings as strings in Plugin.Settings. It registers itself for activity
 * lifecycle callbacks so CrossCurrentActivity follows the current activity. It sets up Firebase
 * push with a token-refresh handler that saves the new token for a logged-in user, and it tries to
 * restore a session from the saved login. A timer then broadcasts a MessagingCenter message every
 * five seconds.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Plugin.CurrentActivity;
using Plugin.Settings.Abstractions;
using System;
using Newtonsoft.Json;
using Xamarin.Forms;
using JaldaVex.Services;
using JaldaVex.Models;
using System.Linq;
using System.Collections.Generic;
using Plugin.FirebasePushNotification;
using Plugin.FirebasePushNotification.Abstractions;
using Android.Locations;
using System.Threading;

namespace JaldaVex.Droid
{
    [Application]
    public class MainApplication : Android.App.Application, Android.App.Application.IActivityLifecycleCallbacks
    {
        /// <summary>
        /// Each property below reads or writes this store on every access and returns an empty
        /// string when its key is missing.
        /// </summary>
        static ISettings AppSettings => Plugin.Settings.CrossSettings.Current;
        /// <summary>
        /// Holds a serialized TokenClient; tryAutoLogin only acts when this is non-empty.
        /// </summary>
        public static string User
        {
            get { return AppSettings.GetValueOrDefault("LOGIN_USER", string.Empty); }
            set { AppSettings.AddOrUpdateValue("LOGIN_USER", value); }
        }
        /// <summary>
        /// Never null because the default is an empty string, so tryAutoLogin can call Equals on it
        /// directly.
        /// </summary>
        public static string Type
        {
            get { return AppSettings.GetValueOrDefault("URL_TYPE", string.Empty); }
            set { AppSettings.AddOrUpdateValue("URL_TYPE", value); }
        }
        public static string SettingStorage
        {
            get { return AppSettings.GetValueOrDefault("SETTING", string.Empty); }
            set { AppSettings.AddOrUpdateValue("SETTING", value); }
        }
        public MainApplication(IntPtr handle, JniHandleOwnership transer): base(handle, transer)
        {
        }

        /// <summary>
        /// The field keeps a reference to the timer so that it keeps firing.
        /// </summary>
        private Timer timer = null;
        /// <summary>
        /// timerElapsed is static because a field initializer cannot refer to an instance method.
        /// </summary>
        private TimerCallback timerDelegate = new TimerCallback(timerElapsed);
        
        void updateFCM()
        {
            // A handler is added each time updateFCM runs; OnCreate calls it once.
            CrossFirebasePushNotification.Current.OnTokenRefresh += (s, p) =>
            {
                // An Id of 0 counts as no logged-in user, so the token is kept in
                // Session.FirabaseUserToken instead.
                if (Session.ConnectedUser != null && Session.ConnectedUser.Id != 0)
                {
                    try
                    {
                        // The token is set on the user object first so it is sent as part of the
                        // UserClient entity.
                        Session.ConnectedUser.FCMDevice = p.Token;
                        ParamsIn param = new ParamsIn
                        {
                            EntityName = "UserClient",
                            EntityJson = Session.ConnectedUser
                        };
                        Upsert(param);
                    }
                    catch
                    {
                    }
                }
                else
                {
                    Session.FirabaseUserToken = p.Token;
                }

            };
        }

        /// <summary>
        /// Sends the entity to the UpsertEntity service with the current auth token.
        /// </summary>
        private async void Upsert(ParamsIn param)
        {
            WSResult checkSave = await ServiceClient.SendData(Session.AUTH_TOKEN, "UpsertEntity", param);
            if (checkSave.Status)
            { 


            }

        }

        /// <summary>
        /// Rebuilds the session from the saved login: it picks the server, restores the token and
        /// user, loads the app parameters and settings, then looks up the default vehicle.
        /// </summary>
        private async void tryAutoLogin()
        {

            if (!string.IsNullOrEmpty(User))
            {
                // The token is cleared first, so if the saved login deserializes to null the
                // session stays without a token.
                Session.AUTH_TOKEN = string.Empty;
                // The default server is used unless the saved Type is exactly equal to the other
                // server address.
                Session.Base_Url = "https://portal.example/api/WebServices";
                if (Type.Equals("https://service.example/api/WebServices")) {
                    Session.Base_Url = "https://service.example/api/WebServices";
                }

                TokenClient tk = JsonConvert.DeserializeObject<TokenClient>(User);
                if (tk != null)
                {
                    Session.AUTH_TOKEN = tk.Guid;
                    Session.ConnectedUser = tk.User;

                    try
                    {
                        // The parameters are loaded first because the version check below reads
                        // from them.
                        WSResult result = await ServiceClient.GetData(Session.AUTH_TOKEN, "GetAllParams", null, "sParamsIn");
                        if (result.Status && result.Object != null)
                        {
                            Session.ApplicationParameters = JsonConvert.DeserializeObject<Dictionary<string, ParametersClient>>(result.Object.ToString());
                            if (!string.IsNullOrEmpty(MainApplication.SettingStorage))
                            {
                                Session.UserSetting = JsonConvert.DeserializeObject<UserSetting>(MainApplication.SettingStorage);
                            }

                            // The vehicle lookup runs only when Check_Min_Version is at most ACTUAL_VERSION. A
                            // missing key throws and is caught by the outer catch.
                            if (Session.ACTUAL_VERSION >= Convert.ToInt32(Session.ApplicationParameters["Check_Min_Version"].Value))
                            {
                                // The filter holds only the user id and is turned into strFilters
                                // by Session.OnStringHashtable.
                                Dictionary<string, string> filter = new Dictionary<string, string>();
                                filter.Add("UserId", Session.ConnectedUser.Id.ToString());
                                string filterString = Session.OnStringHashtable(filter);
                                ParamsIn recordList = new ParamsIn
                                {
                                    Id = 0,
                                    EntityName = "VehicleUserClient", //VehicleUserClient
                                    Page = 1,
                                    PageSize = Session.PAGING_SIZE_SMALL,
                                    strFilters = filterString
                                };
                                // Only the first page of PAGING_SIZE_SMALL records is fetched, so
                                // a default vehicle beyond that page is not found.
                                WSResult resultVehicle = await ServiceClient.GetData(Session.AUTH_TOKEN, "SelectRecord", recordList, "sParamsIn");

                                if (resultVehicle.Status && resultVehicle.Object != null)
                                {
                                    var vehicleUserObj = JsonConvert.DeserializeObject<VehicleUserClient.RootUserVehicleObject>(resultVehicle.Object.ToString());
                                    if (vehicleUserObj != null && vehicleUserObj.ListItems.Count > 0)
                                    {
                                        // Null when no vehicle is marked default; if several are,
                                        // the first in list order wins.
                                        Session.CurrentUserCar = vehicleUserObj.ListItems.Where(v => v.IsDefault).ToList().FirstOrDefault();
                                    }
                                }
                            }
                        }
                    }
                    catch { }
                }
            }
        }

        public override void OnCreate()
        {
            base.OnCreate();
            // Registered first so every activity created from here on updates
            // CrossCurrentActivity.
            RegisterActivityLifecycleCallbacks(this);

            FirebasePushNotificationManager.Initialize(this, true,true,true);
            // Subscribes this device to the topic shared by all installs.
            CrossFirebasePushNotification.Current.Subscribe("JaldaVex-ALL");
            updateFCM();
            // The async void method returns at its first await, so OnCreate carries on without
            // waiting for the login to finish.
            tryAutoLogin();

            if (timer == null) {
                // First tick after 3000 ms, then every 5000 ms, for example at 3 s, 8 s and 13 s,
                // on a thread-pool thread.
                timer = new Timer(timerDelegate, null, 3000, 5000);
            }
        }

        private static void timerElapsed(object state)
        {
            // Subscribers must use the same <object, object> types and message name to receive
            // this.
            MessagingCenter.Send<object, object>(Session.Registration, "MESSAGING_CENTER_TIMER_ELAPSED", null);
        }

        public override void OnTerminate()
        {
            base.OnTerminate();
            UnregisterActivityLifecycleCallbacks(this);
        }

        public void OnActivityCreated(Activity activity, Bundle savedInstanceState)
        {
            // The activity that was most recently created, started or resumed becomes current;
            // pause, stop and destroy leave it unchanged.
            CrossCurrentActivity.Current.Activity = activity;
        }

        public void OnActivityDestroyed(Activity activity)
        {
        }

        public void OnActivityPaused(Activity activity)
        {
        }

        public void OnActivityResumed(Activity activity)
        {
            CrossCurrentActivity.Current.Activity = activity;
        }

        public void OnActivitySaveInstanceState(Activity activity, Bundle outState)
        {
        }

        public void OnActivityStarted(Activity activity)
        {
            CrossCurrentActivity.Current.Activity = activity;
        }

        public void OnActivityStopped(Activity activity)
        {
        }
    }
}
