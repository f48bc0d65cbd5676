/*
 * Sets up the Xamarin.Forms application and swaps its main page as background events arrive. The
 * constructor hooks a logger for unhandled exceptions, sets the service base address, starts a
 * location permission request and a fetch of pre-login parameters, fixes the default thread
 * cultures to Italian, and subscribes to tracker and statistics events. The first page is the
 * tutorial page while the stored TUTORIAL setting is true, which is its default, and the login
 * page otherwise. Tracker events then swap MainPage between a cover screen while the tracker works
 * and a newly built tabbed page when it stops. Failed statistics evaluations are retried after a
 * delay until their own call limit is reached.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using JaldaVex.Models;
using JaldaVex.Services;
using JaldaVex.Views;
using Newtonsoft.Json;
using Plugin.Permissions;
using Plugin.Permissions.Abstractions;
using Plugin.Settings;
using Plugin.Settings.Abstractions;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

[assembly: XamlCompilation(XamlCompilationOptions.Compile)]

namespace JaldaVex
{
    public partial class App : Xamarin.Forms.Application
    {
        /// <summary>
        /// Created on the first OnWorking event and reused for every later swap to the cover
        /// screen.
        /// </summary>
        private ScreenCover sc;
        private static ISettings appSettings
        {
            get
            {
                return CrossSettings.Current;
            }
        }
        /// <summary>
        ///     EDUCATIONAL JALDAVEX 
        /// </summary>
        public static bool Tutorial
        {
            get
            {
                // The flag stays true until something stores false, so a fresh install opens on
                // the tutorial page.
                return appSettings.GetValueOrDefault("TUTORIAL", true);
            }
            set
            {
                appSettings.AddOrUpdateValue("TUTORIAL", value);
            }
        }

        static void ErrorHandler(object sender, UnhandledExceptionEventArgs args)
        {

            try
            {
                // The cast assumes the thrown object is an Exception; any failure in the cast or
                // in logging is caught, so the handler itself never throws.
                Exception ex = (Exception)args.ExceptionObject;
                Logger.INSTANCE.Log("Generic ErrorHandler", ex, "JaldaVex.App", "ErrorHandler");
            }
            catch (Exception ex)
            {
            }            
        }

        public App()
        {
            AppDomain currentDomain = AppDomain.CurrentDomain;
            currentDomain.UnhandledException += new UnhandledExceptionEventHandler(ErrorHandler);
            Session.Base_Url = "https://service-portal.example/api/WebServices"; 
            // Both calls are async void and not awaited, so the constructor goes on to set
            // MainPage before the permission answer or the parameters arrive.
            // Session.ApplicationParameters may therefore still be unset while the first page is
            // shown.
            checkPermission();
            GetApplicationParamenterPrivacy();

            // FIX PER CULTURAL IT XAMARIN
            System.Globalization.CultureInfo.DefaultThreadCurrentCulture = new System.Globalization.CultureInfo("it-IT");
            System.Globalization.CultureInfo.DefaultThreadCurrentUICulture = new System.Globalization.CultureInfo("it-IT");

            // Registro agli eventi di cambiamento del Tracker
            Session.Tracker.OnWorking += Tracker_OnWorking;
            Session.Tracker.OnStop += Tracker_OnStop;

            StatisticsLastWeek.Instance.OnStatisticsFailed += StatisticsLastWeek_OnStatisticsFailed;
            StatisticsCustom.Instance.OnStatisticsFailed += StatisticsCustom_OnStatisticsFailed;

            if (Tutorial)
                MainPage = new TutorialPage();
            else
                MainPage = new LoginPage();
        }

        private async void GetApplicationParamenterPrivacy()
        {
            try
            {
                var result = await ServiceClient.GetData("YOUR_NOT_LOGGED_IN_ID", "GetAllParamsNotLoggedIn");
                if (result.Status)
                {
                    // The returned object is turned back into JSON text and read as a string-keyed
                    // dictionary. When Status is false, the earlier value of ApplicationParameters
                    // is left as it was.
                    Session.ApplicationParameters = JsonConvert.DeserializeObject<System.Collections.Generic.Dictionary<string, ParametersClient>>(result.Object.ToString());
                }
            }
            catch (Exception ex)
            {
                Logger.INSTANCE.Log("Parametri applicazione non disponibili", ex, "JaldaVex.App", "GetApplicationParamenterPrivacy");
            }
        }

        private async void checkPermission()
        {
            if (CrossPermissions.IsSupported)
            {
                var permssion = await CrossPermissions.Current.CheckPermissionStatusAsync(Permission.Location);
                // The Location permission is requested explicitly only on Android. Other platforms
                // only check its status.
                if (Device.RuntimePlatform == Device.Android)
                {
                    var resultLocation = await Plugin.Permissions.CrossPermissions.Current.RequestPermissionsAsync(new[] { Permission.Location });

                    if (resultLocation.ToList().Where(x => x.Key == Permission.Location).FirstOrDefault().Value != PermissionStatus.Granted)
                        return;
                }
            }
        }

        private async void StatisticsLastWeek_OnStatisticsFailed(object sender, EventArgs e)
        {
            // The retry waits 30000 ms (30 s) and then runs Evaluate again. If that run raises
            // OnStatisticsFailed again, this handler repeats, and it stops once MaxCallReached
            // reports true.
            if (!StatisticsLastWeek.Instance.MaxCallReached)
            {
                await Task.Delay(30000);
                await StatisticsLastWeek.Instance.Evaluate();

            }
        }

        private async void StatisticsCustom_OnStatisticsFailed(object sender, EventArgs e)
        {
            // Uses the same 30-second retry pattern as the last-week statistics, bounded by this
            // instance's own MaxCallReached.
            if (!StatisticsCustom.Instance.MaxCallReached)
            {
                await Task.Delay(30000);
                await StatisticsCustom.Instance.Evaluate();

            }
        }

        protected override void OnStart()
        {
            base.OnStart();
        }

        private void Tracker_OnStop(object sender, EventArgs e)
        {
            try
            {
                
                // The check compares full type names, so only an exact ScreenCover swaps back, not
                // a subclass; a fresh TabbedPageBar is built on each stop and also stored in
                // Session. Tracker events may arrive off the UI thread, so the tabs, whose pages
                // start loading their data as they are built, are built on the main thread too.
                if (MainPage.GetType().FullName == typeof(ScreenCover).FullName)
                {
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        Session.CurrentTabPage = new TabbedPageBar();
                        MainPage = Session.CurrentTabPage;
                        MainPage.ForceLayout();
                    });
                }
            }
            catch (Exception ex)
            {

                Logger.INSTANCE.Log("Errore push TabbedPageBar", ex, "JaldaVex.Views.MainPage", "Registration_OnStop");
            }
        }

        private void Tracker_OnWorking(object sender, EventArgs e)
        {
            try
            {
                // The cover is swapped in only when the current page is not exactly a ScreenCover,
                // so repeated OnWorking events leave the page as it is.
                if (MainPage.GetType().FullName != typeof(ScreenCover).FullName)
                {
                    if (sc == null) sc = new ScreenCover();
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        // The page is assigned on the main thread because tracker events may be
                        // raised from another thread.
                        MainPage = sc;
                    });

                }

            }
            catch (Exception ex)
            {

                Logger.INSTANCE.Log("Errore push screencover", ex, "JaldaVex.Views.MainPage", "Registration_OnWorking");
            }
        }

        protected override  void OnSleep()
        {
            // Handle when your app sleeps
        }

        protected override void OnResume()
        {
            // Handle when your app resumes
        }

    }
}
