/*
 * Signs the user out from a popup, but only when the device reports an Internet connection. It
 * ends any Facebook session, sends a logout request carrying the current session token, then
 * clears session data, stored credentials, the tracker and both statistics sets before showing the
 * login page. Five static properties wrap persisted settings keys so saved login data survives
 * restarts until DeleteCredentials wipes it. Without a connection only an alert is shown, and Back
 * simply closes the popup.
 */
using JaldaVex.Services;
using Plugin.Connectivity;
using Plugin.FacebookClient;
using Plugin.Settings;
using Rg.Plugins.Popup.Extensions;
using Rg.Plugins.Popup.Pages;
using Plugin.Settings.Abstractions;
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using JaldaVex.Models;

namespace JaldaVex.Views.popup
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LogoutPopup : PopupPage
    {

        #region app_settings
        /// <summary>
        /// Resolved again on every access, so each property reads and writes whatever settings
        /// store CrossSettings.Current returns at that moment.
        /// </summary>
        private static ISettings appSettings => CrossSettings.Current;
        #endregion

        #region settings
        public static string Username
        {
            get => appSettings.GetValueOrDefault("LOGIN_USERNAME", string.Empty);
            set => appSettings.AddOrUpdateValue("LOGIN_USERNAME", value);
        }
        #endregion

        #region settings
        public static string Password
        {
            get => appSettings.GetValueOrDefault("LOGIN_PASSWORD", string.Empty);
            set => appSettings.AddOrUpdateValue("LOGIN_PASSWORD", value);
        }
        #endregion

        #region settings
        public static string Token
        {
            get => appSettings.GetValueOrDefault("LOGIN_TOKEN", string.Empty);
            set => appSettings.AddOrUpdateValue("LOGIN_TOKEN", value);
        }
        #endregion

        #region settings
        public static string User
        {
            get => appSettings.GetValueOrDefault("LOGIN_USER", string.Empty);
            set => appSettings.AddOrUpdateValue("LOGIN_USER", value);
        }
        #endregion

        #region settings
        public static string ConnectedUser
        {
            // Unlike the other keys, a key that was never written reads back as "{}" rather than
            // an empty string.
            get => appSettings.GetValueOrDefault("LOGIN_CONNECTEDUSER", "{}");
            set => appSettings.AddOrUpdateValue("LOGIN_CONNECTEDUSER", value);
        }
        #endregion

        public LogoutPopup()
        {
            InitializeComponent();
        }
        private async void OnLogOutClicked(object sender, EventArgs e)
        {
            // Solo se internet attivo effettuo logout
            AlertLbl.Text = "";
            AlertLbl.IsVisible = false;
            // IsSupported is tested first, and the short-circuit keeps Current from being touched
            // on platforms that lack connectivity support.
            if (CrossConnectivity.IsSupported && CrossConnectivity.Current.IsConnected)
            {
                try
                {
                    // Disabling both buttons while the awaited calls run stops a second tap from
                    // starting a parallel logout or closing the popup mid-way.
                    ConfirmBtn.IsEnabled = false;
                    CancelBtn.IsEnabled = false;
                    indicator.IsRunning = true;

                    //LOGOUT FACEBOOK
                    if(CrossFacebookClient.Current != null)
                    {
                        if (CrossFacebookClient.Current.IsLoggedIn)
                        {
                            // Logout the user
                            CrossFacebookClient.Current.Logout();
                        }
                    }
                    

                    // CHIAMATA LOGOUT
                    WSResult result = await ServiceClient.SendData(Session.AUTH_TOKEN, "LogoutUser");

                    // The token is cleared only after the server call, because that call sends it.
                    Session.AUTH_TOKEN = string.Empty;
                    Session.ConnectedUser = null;
                    Session.CurrentUserCar = null;
                    // The null-conditional call skips clearing when no vehicle list was ever
                    // loaded.
                    Session.VehicleUserList?.Clear();
                    DeleteCredentials();

                    Session.Tracker.Stop();

                    StatisticsCustom.Instance.Clear();
                    StatisticsLastWeek.Instance.Clear();

                    // The root page is replaced before the popup and the modal are popped.
                    App.Current.MainPage = new LoginPage();
                    await Navigation.PopPopupAsync();
                    // pop the LoginPage Modal
                    await Navigation.PopModalAsync();
                }
                catch (Exception ex)
                {
                    // Any exception, including a failed server call, lands here and skips the
                    // remaining steps, so part of the state may already be cleared.
                    Logger.INSTANCE.Log("Logout fallita", ex, "JaldaVex.Views.ProfilePage", "OnLogoutClicked");
                }
                finally
                {
                    // Runs after both success and failure, re-enabling the controls on the UI
                    // thread.
                    Device.BeginInvokeOnMainThread(() => {
                        ConfirmBtn.IsEnabled = true;
                        CancelBtn.IsEnabled = true;
                        indicator.IsRunning = false;
                    });
                }

            }
            else
            {
                AlertLbl.Text = "Connessione Internet Assente";
                AlertLbl.IsVisible = true;
            }
        }

        /// <summary>
        /// Delete the saved credentials from the app settings
        /// </summary>
        private void DeleteCredentials()
        {
            // Writing empty strings makes the first four getters return the same value they give
            // for a missing key.
            LogoutPopup.Username = string.Empty;
            LogoutPopup.Password = string.Empty;
            LogoutPopup.Token = string.Empty;
            LogoutPopup.User = string.Empty;
            LogoutPopup.ConnectedUser = string.Empty;
        }

        private async void OnBackBtnClicked(object sender, EventArgs e)
        {
            // Only closes the popup; no session or stored data is touched.
            await Navigation.PopPopupAsync();
        }
    }
}
