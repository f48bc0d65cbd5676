/*
 * Shows a popup that edits the signed-in user's profile from the session: birth date, the year of
 * a licence, and the nickname and email when they can still be set. The constructor fills the
 * controls from Session.ConnectedUser. Editing the pickers enables the save button. On save, the
 * code builds a UserClient from the session values and the edited fields, and sends it as an
 * UpsertEntity request. On success it replaces the session user and the persisted login token.
 * Closing or going back can be blocked by a 16-year age check when the popup was opened as
 * necessary.
 */
using JaldaVex.CustomRenderer;
using JaldaVex.Models;
using JaldaVex.Services;
using Newtonsoft.Json;
using Plugin.Connectivity;
using Plugin.FacebookClient;
using Plugin.Media.Abstractions;
using Plugin.Permissions.Abstractions;
using Plugin.Settings;
using Plugin.Settings.Abstractions;
using Rg.Plugins.Popup.Extensions;
using Rg.Plugins.Popup.Pages;
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace JaldaVex.Views.popup
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class ModifyProfilePopup : PopupPage
	{
        private string datepicker;
        private DateTime dt, birth;
        /// <summary>
        /// When true, closing or going back checks the birth date against the 16-year threshold
        /// first. An underage date then shows BirthDayPopup instead of leaving.
        /// </summary>
        private bool IsNecessary;
        #region Settings  
        /// <summary>
        /// Reads CrossSettings.Current on every access rather than caching it.
        /// </summary>
        private static ISettings appSettings
        {
            get
            { return CrossSettings.Current; }
        }

        /// <summary>
        /// Holds a serialized TokenClient under "LOGIN_USER", or an empty string when nothing is
        /// stored. SaveProfileClicked reads it, swaps in the updated user and writes it back.
        /// </summary>
        public static string User
        {
            get
            {
                return appSettings.GetValueOrDefault("LOGIN_USER", string.Empty);
            }
            set
            {
                appSettings.AddOrUpdateValue("LOGIN_USER", value);
            }
        }
        #endregion

        public ModifyProfilePopup (bool isNecessary = false)
		{
            InitializeComponent();
            // The save button starts disabled. Only the picker change handlers below enable it, so
            // a save needs at least one picker change.
            ConfirmBtn.IsEnabled = false;
            IsNecessary = isNecessary;
            if(Device.RuntimePlatform == Device.iOS)
            {
                ConfirmBtn.Margin = new Thickness(0, 0, 5, 0);
                ConfirmBtn.Text = "  SALVA  ";
                deleteBtn.Text = "  ANNULLA  ";
            }
            DeleteAccount.Text = Session.ApplicationParameters["GDPR_TextDeleteAccountUser"].Value;


            List<string> year = new List<string>();
            for(int i = DateTime.Today.Year - 70; i <= DateTime.Today.Year; i++)
            {
                year.Add(i.ToString());
            }
            LicensePicker.ItemsSource = year;


            // With no connected user the controls keep their XAML defaults.
            if (Session.ConnectedUser != null)
            {
                EmailEntry.IsVisible = false;
                nicknameEntry.IsVisible = false;

                EmailLbl.Text = Session.ConnectedUser.Email;
                NickNameLbl.Text = Session.ConnectedUser.Nickname;
                ProfileImage.Source = Session.ConnectedUser.ImgUri;
                NameLbl.Text = Session.ConnectedUser.Name+" ";
                SurnameLbl.Text = Session.ConnectedUser.LastName;
                // Compares calendar years only. If the stored birth year is 80 or more years back,
                // the picker shows today instead. For example, in 2024 a birth year of 1940 gives
                // 84, so today's date is shown.
                if (DateTime.Now.Year - Session.ConnectedUser.BirthDate.Value.Year < 80)
                {
                    BirthdayPicker.Date = Session.ConnectedUser.BirthDate.Value;
                 
                }
                else
                {
                    BirthdayPicker.Date = DateTime.Now;
                }

                // Only for a Facebook login. A nickname equal to the user's Code is shown as an
                // editable entry rather than a label. An email containing "@nomail" is treated the
                // same way.
                if (CrossFacebookClient.Current != null && CrossFacebookClient.Current.IsLoggedIn)
                {
                    if (Session.ConnectedUser.Nickname.Equals(Session.ConnectedUser.Code))
                    {
                        NickNameLbl.IsVisible = false;
                        nicknameEntry.IsVisible = true;
                        nicknameEntry.Placeholder = Session.ConnectedUser.Nickname;
                    }
                    else
                    {
                        NickNameLbl.IsVisible = true;
                        nicknameEntry.IsVisible = false;
                        NickNameLbl.Text = Session.ConnectedUser.Nickname;
                    }
                    
                    if (Session.ConnectedUser.Email.Contains("@nomail"))
                    {
                        EmailLbl.IsVisible = false;
                        EmailEntry.IsVisible = true;
                        EmailEntry.Placeholder = "Inserisci l'email";
                    }
                    else
                    {
                        EmailLbl.IsVisible = true;
                        EmailEntry.IsVisible = false;
                        EmailLbl.Text = Session.ConnectedUser.Email;
                    }
                }
                // Zero or negative years leave the licence picker unselected.
                if (Session.ConnectedUser.YearPatentRelease > 0)
                {
                    LicensePicker.SelectedItem = Session.ConnectedUser.YearPatentRelease.ToString();
                }
            }
        }


        private async void ClosePopup(object sender, EventArgs e)
        {
            if (IsNecessary)
            {
                // Under 16 until the 16th birthday.
                if (BirthdayPicker.Date > DateTime.Today.AddYears(-16))
                {
                    // Pushes BirthDayPopup over this one, which stays open underneath. For
                    // example, on 10 May 2024 the threshold is 10 May 2008, so a date of 11 May
                    // 2008 counts as under 16.
                    await Navigation.PushPopupAsync(new BirthDayPopup(false), true);
                }
                else
                {
                    await Navigation.PopAllPopupAsync(true);
                }

            }
            else
            {
                await Navigation.PopAllPopupAsync(true);
            }
           
        }

       
        void OnDateLblClicked(object sender, EventArgs te)
        {
        }
        /// <summary>
        /// Either picker change enables saving. Neither handler validates the new value;
        /// SaveProfileClicked does the age check.
        /// </summary>
        void OnChangeItemLicensePicker(object sender, EventArgs e)
        {
            ConfirmBtn.IsEnabled = true;
        }
        void OnDateselectedChanged(object sender, EventArgs e)
        {
            ConfirmBtn.IsEnabled = true;
        }

        async void SaveProfileClicked(object o, EventArgs e)
        {
            // When connectivity detection is not supported on the platform, the device is assumed
            // to be online.
            if (!CrossConnectivity.IsSupported || CrossConnectivity.Current.IsConnected)
            {
                messageLabel.IsVisible = false;
                indicator.IsRunning = true;

                // This is the same 16-year threshold used when closing. Under it, nothing is sent
                // and the Annulla button is disabled.
                if (BirthdayPicker.Date > DateTime.Today.AddYears(-16))
                {
                    messageLabel.Text = "Devi avere più di 16 anni per continuare!";
                    messageLabel.IsVisible = true;
                    deleteBtn.IsEnabled = false;
                    indicator.IsRunning = false;
                    return;
                }
                else
                {
                    // The session birth date is overwritten before the server call, so it keeps
                    // the new value even if the upsert fails.
                    Session.ConnectedUser.BirthDate = BirthdayPicker.Date;
                    messageLabel.IsVisible = false;
                    deleteBtn.IsEnabled = true;
                }

            
                try
                {
                    // Session values are used for everything except nickname, email and licence
                    // year. An entry overrides the session value only when its Text is not null.
                    // Hidden entries that were never typed into keep the session value, but an
                    // entry cleared to an empty string sends an empty value.
                    UserClient entityJson = new UserClient()
                    {
                        Id = Session.ConnectedUser.Id,
                        Name = Session.ConnectedUser.Name,
                        LastName = Session.ConnectedUser.LastName,
                        Nickname = nicknameEntry.Text != null ? nicknameEntry.Text : Session.ConnectedUser.Nickname,
                        Email = EmailEntry.Text != null ? EmailEntry.Text : Session.ConnectedUser.Email,
                        FacebookId = Session.ConnectedUser.FacebookId,
                        Gender = Session.ConnectedUser.Gender,
                        Profession = Session.ConnectedUser.Profession,
                        UserProfileId = Session.ConnectedUser.UserProfileId,
                        Password = Session.ConnectedUser.Password,
                        BirthDate = Session.ConnectedUser.BirthDate,
                        YearPatentRelease = LicensePicker.SelectedItem != null ? Convert.ToInt32(LicensePicker.SelectedItem) : Session.ConnectedUser.YearPatentRelease,
                        OSType = Session.ConnectedUser.OSType,
                        OSVersion = Session.ConnectedUser.OSVersion,
                        AppVersion = Session.ConnectedUser.AppVersion
                    };
                    ParamsIn param = new ParamsIn()
                    {
                        EntityName = "UserClient",
                        EntityJson = entityJson
                    };

                    // Sends the entity with the session auth token. A false Status leads to the
                    // message branch below.
                    WSResult result = await ServiceClient.SendData(Session.AUTH_TOKEN, "UpsertEntity", param);
                    if (result.Status)
                    {
                        // The result object is turned back into text and deserialized as the
                        // updated user. If that yields null, nothing changes and no message is
                        // shown.
                        UserClient UpdateUser = JsonConvert.DeserializeObject<UserClient>(result.Object.ToString());
                        if (UpdateUser != null)
                        {
                            // Rewrites the persisted login so that its embedded user matches the
                            // server's version. Without this, the stored token would still carry
                            // the old profile.
                            TokenClient tokenClient = JsonConvert.DeserializeObject<TokenClient>(User);
                            tokenClient.User = UpdateUser;
                            User = JsonConvert.SerializeObject(tokenClient);

                            Session.ConnectedUser = UpdateUser;
                            // Notifies any subscriber to "UPDATE_USER_PROFILE" after the session
                            // already holds the new user, so handlers can read it from Session.
                            MessagingCenter.Send<ModifyProfilePopup>(this, "UPDATE_USER_PROFILE");
                            await Navigation.PushPopupAsync(new UpdateProfileSuccessPopup(), true);
                        }
                    }
                    else
                    {
                        messageLabel.IsVisible = true;
                        if (result.MessageForUser != null)
                        {
                            messageLabel.Text = result.MessageForUser;
                        }
                        else
                        {
                            messageLabel.Text = "Errore imprevisto, riprova più tardi";
                        }

                    }
                }
                catch (Exception e1)
                {
                    // Exceptions from building, sending or deserializing are only logged; the user
                    // sees no message.
                    Logger.INSTANCE.Log("Modifica profilo utente fallita",
                       e1, "JaldaVex.Views.popup.ModifyProfilePopup", "SaveProfileClicked");

                }
                finally
                {
                    // Stops the spinner on every path through the try, including success, server
                    // error and exception.
                    indicator.IsRunning = false;
                }
                
            }
            else
            {
                // Offline saves send nothing and also disable the cancel button.
                messageLabel.Text = "Connessione Internet assente";
                messageLabel.IsVisible = true;
                deleteBtn.IsEnabled = false;
            }

        }

        async void OnChangePasswordClicked(object o, TappedEventArgs e)
        {
            await Navigation.PushPopupAsync(new ChangePasswordPopup(),true);
        }

        async void OnSendImageUserClicked(object sender, EventArgs e)
        {
            String message = "Vuoi cambiare l'immagine del tuo profilo?";
            // Passes the current profile image to the confirmation popup, or null when the user
            // has no image URI.
            ImageSource img = Session.ConnectedUser != null && !String.IsNullOrEmpty(Session.ConnectedUser.ImgUri) ? ImageSource.FromUri(new Uri(Session.ConnectedUser.ImgUri)) : null;
                

            await Navigation.PushPopupAsync(new ConfirmChangeImagePopup(message, img, true), true);
        }

        async void OnBackBtnClicked(object sender, EventArgs e)
        {
            // Same age gate as ClosePopup. The early returns keep the final PopAllPopupAsync from
            // running after the necessary-case branch.
            if (IsNecessary)
            {
                if (BirthdayPicker.Date > DateTime.Today.AddYears(-16))
                {
                    await Navigation.PushPopupAsync(new BirthDayPopup(false), true);
                    return;
                }
                else
                {
                    await Navigation.PopAllPopupAsync(true);
                    return;
                }

            }
            await Navigation.PopAllPopupAsync(true);
        }

        async void OnDeleteUserClicked(object sender, EventArgs e)
        {
            // Opens PrivacyPopup over this one; this popup remains on the stack beneath it.
            await Navigation.PushPopupAsync(new PrivacyPopup(true), true);
        }

    }
}
