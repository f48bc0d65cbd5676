/*
 * Shows a privacy-consent popup whose text and visible switches depend on a popup type (0, 1 or 2)
 * and on server-provided entries in Session.ApplicationParameters, then records the user's
 * choices. Accepting calls OnAcceptedPrivacyClicked, which for type 0 first registers the user and
 * then, like the other types, runs UpsertUser to send the choices to the web service. On success
 * the consent flag, the in-memory Session.ConnectedUser and the persisted User JSON are updated
 * before the popup moves on. Login values and the consent flag are kept in the platform settings
 * store through static properties, so they outlive the popup and the app run.
 */
namespace JaldaVex.Views.popup {
    using System;
    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;
    using Newtonsoft.Json;
    using Rg.Plugins.Popup.Pages;
    using Rg.Plugins.Popup.Extensions;
    using JaldaVex.Models;
    using Plugin.Settings.Abstractions;
    using Plugin.Settings;
    using JaldaVex.Services;
    
    
    [Xamarin.Forms.Xaml.XamlCompilationAttribute(Xamarin.Forms.Xaml.XamlCompilationOptions.Compile)]
    public partial class GDPRPopup : Rg.Plugins.Popup.Pages.PopupPage {

        /// <summary>
        /// Fetches CrossSettings.Current on each access; every static property below reads and
        /// writes through it, so values persist between app launches.
        /// </summary>
        private static Plugin.Settings.Abstractions.ISettings appSettings {
            get {
                return Plugin.Settings.CrossSettings.Current;
            }
        }

        /// <summary>
        /// Set once in the constructor and read again on accept and after the upsert, so both steps
        /// branch on the same mode; values other than 0, 1 or 2 match no case in either switch.
        /// </summary>
        private int PopupType { get; set; }

        /// <summary>
        /// The user being registered or logged in; UpsertUser fills in its privacy fields and sends
        /// it to the server.
        /// </summary>
        private UserClient UserFromLogin { get; set; }

        /// <summary>
        /// Blanks the four login keys; ConnectedUser and IsPrivacy_Accepted keep their stored
        /// values.
        /// </summary>
        public void DeleteCredentials()
        {
            Username = string.Empty;
            Password = string.Empty;
            Token = string.Empty;
            User = string.Empty;
        } 

        /// <summary>
        /// Defaults to false when the key has never been written; UpsertUser sets it to true only
        /// after the server accepts the privacy data.
        /// </summary>
        public static bool IsPrivacy_Accepted
        {
            get { return appSettings.GetValueOrDefault("ISPRIVACY_ACCEPTED", false); }
            set { appSettings.AddOrUpdateValue("ISPRIVACY_ACCEPTED", value); }
        }

        public static string Username
        {
            get { return appSettings.GetValueOrDefault("LOGIN_USERNAME", string.Empty); }
            set { appSettings.AddOrUpdateValue("LOGIN_USERNAME", value); }
        }

        public static string Password
        {
            get { return appSettings.GetValueOrDefault("LOGIN_PASSWORD", string.Empty); }
            set { appSettings.AddOrUpdateValue("LOGIN_PASSWORD", value); }
        }

        public static string User
        {
            get { return appSettings.GetValueOrDefault("LOGIN_USER", string.Empty); }
            set { appSettings.AddOrUpdateValue("LOGIN_USER", value); }
        }

        /// <summary>
        /// Defaults to the JSON text "{}" rather than an empty string when nothing is stored.
        /// </summary>
        public static string ConnectedUser
        {
            get { return appSettings.GetValueOrDefault("LOGIN_CONNECTEDUSER", "{}"); }
            set { appSettings.AddOrUpdateValue("LOGIN_CONNECTEDUSER", value); }
        }

        public static string Token
        {
            get { return appSettings.GetValueOrDefault("LOGIN_TOKEN", string.Empty); }
            set { appSettings.AddOrUpdateValue("LOGIN_TOKEN", value); }
        }

        void OnPrivacyLinkTapped(object sender, EventArgs e)
        {
            Device.OpenUri(new Uri(JaldaVex.Services.Session.ApplicationParameters["GDPR_TextLink"].Value));
        }

        /// <summary>
        /// Sets the link and second text for every type, then fills the rest by type; parameter
        /// values that are null or empty leave the control with its markup default.
        /// </summary>
        public GDPRPopup(int popuptype,UserClient user)
        {
            InitializeComponent();
            PopupType = popuptype;
            UserFromLogin = user;
            GDPRLink.Text = JaldaVex.Services.Session.ApplicationParameters["GDPR_TextLinkGDPRPopup"].Value;
            GDPRSecondText.Text = JaldaVex.Services.Session.ApplicationParameters["GDPR_SecondText"].Value;
            switch (PopupType)
            {
                //REGISTRAZIONE
                case 0:
                    // The {0} placeholder is replaced with the privacy link, e.g. a GDPR_Text of
                    // "see {0}" with GDPR_TextLink L becomes "see L".
                    if (JaldaVex.Services.Session.ApplicationParameters["GDPR_Text"].Value != null && JaldaVex.Services.Session.ApplicationParameters["GDPR_Text"].Value != string.Empty)
                        GDPRText.Text = JaldaVex.Services.Session.ApplicationParameters["GDPR_Text"].Value.Replace("{0}", JaldaVex.Services.Session.ApplicationParameters["GDPR_TextLink"].Value);

                    if (JaldaVex.Services.Session.ApplicationParameters["GDPR_InformationPrivacy"].Value != null && JaldaVex.Services.Session.ApplicationParameters["GDPR_InformationPrivacy"].Value != string.Empty)
                        InformationLblGDPR.Text = JaldaVex.Services.Session.ApplicationParameters["GDPR_InformationPrivacy"].Value;

                    // Convert.ToBoolean reads the parameter as text: "True" or "true" keep the
                    // marketing and newsletter switches, a null value gives false and hides them.
                    if (Convert.ToBoolean(JaldaVex.Services.Session.ApplicationParameters["GDPR_PrivacyIsVisible"].Value))
                    {
                        if (JaldaVex.Services.Session.ApplicationParameters["GDPR_MarketingPrivacy"].Value != null && JaldaVex.Services.Session.ApplicationParameters["GDPR_MarketingPrivacy"].Value != string.Empty)
                            MarketingLblGDPR.Text = JaldaVex.Services.Session.ApplicationParameters["GDPR_MarketingPrivacy"].Value;


                        if (JaldaVex.Services.Session.ApplicationParameters["GDPR_NewsletterPrivacy"].Value != null && JaldaVex.Services.Session.ApplicationParameters["GDPR_NewsletterPrivacy"].Value != string.Empty)
                            NewsetterLblGDPR.Text = JaldaVex.Services.Session.ApplicationParameters["GDPR_NewsletterPrivacy"].Value;
                    }
                    else
                    {
                        MarketingGDPRCheck.IsVisible = false;
                        NewsetterGDPRCheck.IsVisible = false;
                    }
                    break;
                //LOGIN USER-PASSWORD
                case 1:
                    // The checks are hidden and the button enabled only when the text is present;
                    // with an empty text the switches stay visible and the button keeps its markup
                    // state.
                    if (JaldaVex.Services.Session.ApplicationParameters["GDPR_Text"].Value != null && JaldaVex.Services.Session.ApplicationParameters["GDPR_Text"].Value != string.Empty)
                    {
                        GDPRText.Text = JaldaVex.Services.Session.ApplicationParameters["GDPR_Text"].Value.Replace("{0}", JaldaVex.Services.Session.ApplicationParameters["GDPR_TextLink"].Value);
                        InformationGDPRCheck.IsVisible = false;
                        MarketingGDPRCheck.IsVisible = false;
                        NewsetterGDPRCheck.IsVisible = false;
                        AcceptBtn.IsEnabled = true;
                    }

                 
                    break;
                //LOGIN FACEBOOK
                case 2:

                    // Same pattern as type 1 but with the Facebook-specific text, still filled
                    // with the common GDPR_TextLink.
                    if (JaldaVex.Services.Session.ApplicationParameters["GDPR_Text_Facebook"].Value != null && JaldaVex.Services.Session.ApplicationParameters["GDPR_Text_Facebook"].Value != string.Empty)
                    {
                        GDPRText.Text = JaldaVex.Services.Session.ApplicationParameters["GDPR_Text_Facebook"].Value.Replace("{0}", Services.Session.ApplicationParameters["GDPR_TextLink"].Value);
                        InformationGDPRCheck.IsVisible = false;
                        MarketingGDPRCheck.IsVisible = false;
                        NewsetterGDPRCheck.IsVisible = false;
                        AcceptBtn.IsEnabled = true;
                    }
                  

                    break;
            }

        }

        async void OnBackClicked(object sender, EventArgs e)
        {
            // Dropping the stored credentials before replacing the main page sends the user back
            // to a fresh login rather than resuming with saved values.
            DeleteCredentials();
            ((App)Xamarin.Forms.Application.Current).MainPage = new LoginPage();
            await Navigation.PopPopupAsync(true);
        }


        /// <summary>
        /// UpsertUser is not awaited, so this handler returns before the server call finishes; its
        /// errors are logged inside UpsertUser.
        /// </summary>
        async void OnAcceptedPrivacyClicked(object sender, EventArgs e)
        {
            switch (PopupType)
            {
                //REGISTRAZIONE
                case 0:
                    // Checked again here even though OnTogglePrivacy already ties the button to
                    // this switch, so a type 0 user cannot proceed without the information
                    // consent.
                    if (InformationGDPR.IsToggled == true)
                    {
                        // Registration must succeed before the privacy record is written; on
                        // failure the server's message is shown and no consent is stored.
                        WSResult result = await ServiceClient.SendData("YOUR_CLIENT_ID", "UserRegister", UserFromLogin);
                        if (result.Status)
                        {
                            UpsertUser();
                        }
                        else
                        {
                            DependencyService.Get<IGetToast>().GetToast("Errore imprevisto: " + result.MessageForUser, string.Empty, true);
                        }

                    }
                    else
                    {
                        DependencyService.Get<IGetToast>().GetToast("Per poter continuare devi accettare l'informativa sulla Privacy", string.Empty, true);
                    }

                    break;
                // Utente registrato LOGIN USER PASSWORD
                case 1:
                    // Types 1 and 2 hide the consent switches, so their IsToggled values, whatever
                    // the markup sets, are what gets sent.
                    UpsertUser();
                    break;
                //Utente registrato LOGIN FACEBOOK
                case 2:
                
                        UpsertUser();
                   
                    break;
            }

          
        }

        /// <summary>
        /// Writes the choices onto UserFromLogin, sends them with the user, and on success updates
        /// the local flag and session copies before navigating.
        /// </summary>
        async private void UpsertUser()
        {
            try
            {

                // Stamped with local device time at the moment of acceptance.
                UserFromLogin.AcceptedPrivacyDateTime = DateTime.Now;
                UserFromLogin.IpPrivacy = DependencyService.Get<IgetIpAddress>().GetIp();
              
                // The user object and the ParamsUserPrivacy below carry the same switch values;
                // the IP is fetched separately for each.
                UserFromLogin.MarketingPrivacy = MarketingGDPR.IsToggled;
                UserFromLogin.InformationPrivacy = InformationGDPR.IsToggled;
                UserFromLogin.NewsletterPrivacy = NewsetterGDPR.IsToggled;

                ParamsUserPrivacy param = new ParamsUserPrivacy()
                {
                    InformationPrivacy = InformationGDPR.IsToggled,
                    NewsletterPrivacy = NewsetterGDPR.IsToggled,
                    MarketingPrivacy = MarketingGDPR.IsToggled,
                    IpPrivacy = DependencyService.Get<IgetIpAddress>().GetIp(),
                    user = UserFromLogin
                };
                // A false Status shows a toast and leaves IsPrivacy_Accepted, the session user and
                // the stored User JSON unchanged.
                WSResult result = await ServiceClient.SendData("YOUR_CLIENT_ID", "UpsertUserPrivacy", param);
                if (result.Status)
                {
                    IsPrivacy_Accepted = true;

                    // Session.ConnectedUser gets InformationPrivacy set to true regardless of the
                    // switch, while UserFromLogin keeps the switch value.
                    if (Session.ConnectedUser != null)
                    {
                        Session.ConnectedUser.InformationPrivacy = true;
                        Session.ConnectedUser.IpPrivacy = UserFromLogin.IpPrivacy;
                        Session.ConnectedUser.MarketingPrivacy = UserFromLogin.MarketingPrivacy;
                        Session.ConnectedUser.NewsletterPrivacy = UserFromLogin.NewsletterPrivacy;
                    }

                    // The stored User string is JSON for a TokenClient; its User member is
                    // replaced by the session user and the whole object is saved back, so the
                    // persisted login reflects the new consent.
                    if (!String.IsNullOrEmpty(User))
                    {
                        TokenClient tk = Newtonsoft.Json.JsonConvert.DeserializeObject<TokenClient>(User);
                        // If Session.ConnectedUser is null this writes a null User into the stored
                        // token.
                        tk.User = Session.ConnectedUser;
                        User = Newtonsoft.Json.JsonConvert.SerializeObject(tk);
                    }

                    // Type 0 opens the success popup on top of this one; types 1 and 2 notify
                    // subscribers through MessagingCenter and close every open popup.
                    switch (PopupType)
                    {
                        //REGISTRAZIONE
                        case 0:
                            await Navigation.PushPopupAsync(new RegistrationSuccessPopup());
                            break;
                        case 1:

                            // The message is sent before the popups close, with a null payload;
                            // listeners react to the message name alone.
                            MessagingCenter.Send<object, object>(this, "MESSAGING_CENTER_ISPRIVACY_ACCEPTED", null);
                            await Navigation.PopAllPopupAsync(true);
                            break;
                        //Utente registrato LOGIN FACEBOOK
                        case 2:

                            MessagingCenter.Send<object, object>(this, "MESSAGING_CENTER_ISPRIVACY_ACCEPTED", null);
                            await Navigation.PopAllPopupAsync(true);
                            break;
                    }
                }
                else
                {

                    // Shown only when the server returns a false Status; thrown exceptions go to
                    // the catch below and show nothing to the user.
                    DependencyService.Get<IGetToast>().GetToast("Per poter continuare devi accettare l'informativa sulla Privacy", "", true);
                }

            }
            catch (Exception ex)
            {
                Services.Logger.INSTANCE.Log("Errore Upsert Privacy", ex, "JaldaVex.popup.GDPRPopup", "UpsertUser()");
            }
        }

        /// <summary>
        /// Reads the switch itself instead of e.Value, so the button always mirrors the information
        /// consent switch's current state.
        /// </summary>
        private void OnTogglePrivacy(object o, ToggledEventArgs e)
        {
            if (InformationGDPR.IsToggled)
            {
                AcceptBtn.IsEnabled = true;

            }
            else
            {
                AcceptBtn.IsEnabled = false;
            }
        }
    }
}
