/*
 * Shows a birth-date warning popup whose text, button labels and actions depend on the flag passed
 * to the constructor. Login data is kept in persistent app settings through static properties. In
 * birth-date mode, the modify handler swaps this popup for a profile editor and the back handler
 * logs the user out. Otherwise the roles are reversed: modify logs out and back just closes the
 * popup.
 */
using System;
using System.Collections.Generic;
using JaldaVex.Services;
using Newtonsoft.Json;
using Plugin.Settings;
using Plugin.Settings.Abstractions;
using Rg.Plugins.Popup.Extensions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace JaldaVex.Views.popup
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BirthDayPopup : Rg.Plugins.Popup.Pages.PopupPage
    {
        /// <summary>
        /// Set once in the constructor; it picks the texts and decides what each click handler
        /// does.
        /// </summary>
        bool IsBirthdate;


        /// <summary>
        /// Re-read from CrossSettings.Current on every access, so every property below goes through
        /// the shared settings store.
        /// </summary>
        private static ISettings appSettings => CrossSettings.Current;

        public static bool IsPrivacy_Accepted
        {
            get => appSettings.GetValueOrDefault("ISPRIVACY_ACCEPTED", false);

            set => appSettings.AddOrUpdateValue("ISPRIVACY_ACCEPTED", value);
        }

        public static string Username
        {
            get => appSettings.GetValueOrDefault("LOGIN_USERNAME", string.Empty);

            set => appSettings.AddOrUpdateValue("LOGIN_USERNAME", value);
        }

        public static string Password
        {
            get => appSettings.GetValueOrDefault("LOGIN_PASSWORD", string.Empty);
            set => appSettings.AddOrUpdateValue("LOGIN_PASSWORD", value);
        }

        public static string UserStorage
        {
            get => appSettings.GetValueOrDefault("LOGIN_USER", string.Empty);
            set => appSettings.AddOrUpdateValue("LOGIN_USER", value);
        }

        public static string ConnectedUser
        {
            // Returns "{}" only when the key was never written; after DeleteCredentials it holds
            // an empty string instead.
            get => appSettings.GetValueOrDefault("LOGIN_CONNECTEDUSER", "{}");
            set => appSettings.AddOrUpdateValue("LOGIN_CONNECTEDUSER", value);
        }

        public static string Token
        {
            get => appSettings.GetValueOrDefault("LOGIN_TOKEN", string.Empty);
            set => appSettings.AddOrUpdateValue("LOGIN_TOKEN", value);
        }

        /// <summary>
        /// Clears five login keys, while the privacy acceptance flag is left as it was.
        /// </summary>
        public void DeleteCredentials()
        {
            Username = string.Empty;
            Password = string.Empty;
            Token = string.Empty;
            UserStorage = string.Empty;
            ConnectedUser = string.Empty;
        }

        public BirthDayPopup(bool isBirthdate)
        {
            InitializeComponent();

            IsBirthdate = isBirthdate;

            if (IsBirthdate)
            {
                // A null parameter entry gives empty warning text instead of a null Text.
                txtWarning.Text = Session.ApplicationParameters["GDPR_BirthDateText"]?.Value ?? string.Empty;
                AcceptBtn.Text = "Modifica";
                DeleteBtn.Text = "Annulla";
            }

            else
            {
                txtWarning.Text = Session.ApplicationParameters["ModifyProfile_BithDateCheckPopup"]?.Value ?? string.Empty;
                AcceptBtn.Text = "Conferma";
                DeleteBtn.Text = "Annulla";
            }
        }

        async void OnBackClicked(object sender, EventArgs e)
        {
            if (IsBirthdate)
            {
                // Credentials are cleared before the main page becomes LoginPage, and only then
                // are all popups closed.
                DeleteCredentials();
                var app = (Application.Current as App);
                app.MainPage = new LoginPage();
                await Navigation.PopAllPopupAsync(true);
            }

            else
            {
                await Navigation.PopPopupAsync(true);
            }
        }

        async void OnModifyProfileClicked(object sender, EventArgs e)
        {
            if (IsBirthdate)
            {
                // Closing this popup first means ModifyProfilePopup replaces it instead of
                // stacking on top.
                await Navigation.PopPopupAsync(true);
                await Navigation.PushPopupAsync(new ModifyProfilePopup(true), true);
            }

            else
            {
                // Same logout sequence as the back handler in birth-date mode.
                DeleteCredentials();
                var app = (Application.Current as App);
                app.MainPage = new LoginPage();
                await Navigation.PopAllPopupAsync(true);
            }
        }
    }
}
