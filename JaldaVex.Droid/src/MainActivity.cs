/*
 * Boots the Android host for the Xamarin.Forms app. It leaves the splash theme, sets up the
 * Facebook callback manager, Forms, Firebase intent handling, the current-activity plugin and
 * popups, then starts SpeedService before loading the shared App. The application context is kept
 * in a static field that other code reads through getContext. Activity results and permission
 * results are passed on to the Facebook and permissions plugins.
 */
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Views;
using JaldaVex.Droid.Services;
using System;
using Xamarin.Facebook;
using Xamarin.Forms;
using Plugin.Permissions;
using Rg.Plugins.Popup;
using Xamarin.Forms.Platform.Android;
using PermissionsMain = Android.Content.PM.Permission;
using Plugin.CurrentActivity;
using Plugin.FirebasePushNotification;
using Plugin.FacebookClient;
using Android.Content;
using JaldaVex.Services;

namespace JaldaVex.Droid
{
    [Activity(Label = "JaldaVex", Icon = "@drawable/icon", Theme = "@style/MainTheme.Splash", MainLauncher = true, WindowSoftInputMode = SoftInput.AdjustPan, ConfigurationChanges = ConfigChanges.Orientation | ConfigChanges.ScreenSize, ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait)]
    public class MainActivity : FormsAppCompatActivity
    {
        /// <summary>
        /// Static, so other code can reach it; it is replaced with a new manager on each OnCreate.
        /// </summary>
        public static ICallbackManager CallbackManager;
        public static bool isStarted { get; set; }
        public static Android.Content.Context mContext;
        protected override void OnCreate(Bundle bundle)
        {
            // The manifest starts the activity with the splash theme, so the real theme has to be
            // set before base.OnCreate builds any views.
            base.SetTheme(Resource.Style.MainTheme);
            base.OnCreate(bundle);

            // These layouts must be assigned before Forms.Init and LoadApplication, or Forms will
            // not use them for tabs and the toolbar.
            TabLayoutResource = Resource.Layout.Tabbar;
            ToolbarResource = Resource.Layout.Toolbar;
            CallbackManager = CallbackManagerFactory.Create();
            FacebookClientManager.Initialize(this);

            Forms.Init(this, bundle);
            // mContext is assigned only here, so getContext returns null until this line has run.
            mContext = this.ApplicationContext;

            //for push notifications
            FirebasePushNotificationManager.ProcessIntent(Intent, true);

            CrossCurrentActivity.Current.Activity = this;

            Popup.Init(this, bundle);
            // Relies on mContext having been set above, so this call must stay after that
            // assignment.
            var context = getContext();
            try
            {
                var myService = new Intent(context, typeof(SpeedService));
                myService.SetAction ("android.settings.REQUEST_IGNORE_BATTERY_OPTIMIZATIONS");
                myService.SetAction ("JaldaVex.action.START_SERVICE");

                var stopServiceIntent = new Intent (context, typeof (SpeedService));
                stopServiceIntent.SetAction ("JaldaVex.action.STOP_SERVICE");

                context.StartService (myService);
                // isStarted becomes true only when StartService returns without throwing; a
                // failure is logged and startup goes on without the service.
                isStarted = true;
            }
            catch (Exception e)
            {
                Logger.INSTANCE.Log("Errore nel service android", e, "Android.GetParamAndroid", "Android.IParam");
            }
            // Removes every notification this app has showing each time the activity is created.
            NotificationManager notificationManager = (NotificationManager)Android.App.Application.Context.GetSystemService(Context.NotificationService);
            notificationManager.CancelAll();
            // Runs last, so the shared App starts only after all plugins and the service are set
            // up.
            LoadApplication(new App());
        }

        public static Android.Content.Context getContext() {
            return mContext;
        }

        protected override void OnActivityResult(int requestCode, Result resultCode, Intent intent)
        {
            base.OnActivityResult(requestCode, resultCode, intent);
            // Without this call, Facebook login results returned to this activity would never
            // reach the plugin.
            FacebookClientManager.OnActivityResult(requestCode, resultCode, intent);
        }

        public override void OnRequestPermissionsResult(int requestCode, string[] permissions, PermissionsMain[] grantResults)
        {
            // All permission results go to Plugin.Permissions so that its pending requests can
            // complete.
            PermissionsImplementation.Current.OnRequestPermissionsResult(requestCode, permissions, grantResults);
        }
    }
}
