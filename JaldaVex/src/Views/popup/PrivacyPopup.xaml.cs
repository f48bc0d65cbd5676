/*
 * Shows one of two modes picked by the constructor flag: either privacy consent switches for
 * marketing and newsletter, or an account deletion form that asks the user to type their own code.
 * The confirm handler reads the same flag to choose its path. Both paths post to the server
 * through ServiceClient.SendData and change the Session only after the result reports success.
 * Label text comes from Session.ApplicationParameters, and OnAppearing loads the switches from
 * Session.ConnectedUser.
 */
using System;
using JaldaVex.Models;
using JaldaVex.Services;
using Rg.Plugins.Popup.Extensions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace JaldaVex.Views.popup
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PrivacyPopup : Rg.Plugins.Popup.Pages.PopupPage
    {
        /// <summary>
        /// Kept from the constructor so OnClickedPrivacy runs the branch that matches the layout
        /// being shown.
        /// </summary>
        bool isFromModifyPopup;
        public PrivacyPopup(bool IsFromModifyPopup)
        {
            InitializeComponent();
            isFromModifyPopup = IsFromModifyPopup;
            if (IsFromModifyPopup == false)
            {
                IsPrivacyLayout.IsVisible = true;
                IsDeleteUserLayout.IsVisible = false;
                DeleteButton.IsVisible = false;
                // When a parameter is null or empty, the label keeps the text set in XAML.
                if(Session.ApplicationParameters["GDPR_MarketingPrivacy"].Value != null && Session.ApplicationParameters["GDPR_MarketingPrivacy"].Value != string.Empty)
                    MarketingLblGDPR.Text = Session.ApplicationParameters["GDPR_MarketingPrivacy"].Value;
                if (Session.ApplicationParameters["GDPR_NewsletterPrivacy"].Value != null && Session.ApplicationParameters["GDPR_NewsletterPrivacy"].Value != string.Empty)
                    NewsetterLblGDPR.Text = Session.ApplicationParameters["GDPR_NewsletterPrivacy"].Value;
                if(!string.IsNullOrEmpty(Session.ApplicationParameters["GDPR_PrivacyPopupTextLinkPrivacy"].Value)) {
                    PrivacyLabel.Text = Session.ApplicationParameters["GDPR_PrivacyPopupTextLinkPrivacy"].Value;                    
                }
            }
            else
            {
                IsPrivacyLayout.IsVisible = false;
                DeleteButton.IsVisible = true;
                IsDeleteUserLayout.IsVisible = true;
                // The confirmation template's {0} is filled with the user's own code, which is the
                // value codeEntry must match in OnClickedPrivacy.
                DeleteUserDesc.Text = Session.ApplicationParameters["GDPR_TextPopupDeleteAccount"].Value + " " + System.Environment.NewLine + " " + System.Environment.NewLine 
                    + " " + Session.ApplicationParameters["GDPR_DeleteAccountConfirmCode"].Value.Replace("{0}", Session.ConnectedUser.Code);
                ConfirmButton.Text = "Elimina account e dati";
            }
        }

        void OnPrivacyLinkTapped(object sender, EventArgs e)
        {
            // The link target comes from the GDPR_TextLink parameter.
            Device.OpenUri(new Uri(Session.ApplicationParameters["GDPR_TextLink"].Value));
        }

        async void OnClosePrivacy(object sender, EventArgs e)
        {
            await Navigation.PopPopupAsync();
        }

        async void OnClickedPrivacy(object sender, EventArgs e)
        {            
            try
            {                
                // Consent mode sends a UserClient upsert, while deletion mode first validates the
                // typed code and then asks the server to delete the account.
                if(isFromModifyPopup == false) {
                    Indicator.IsRunning = true;
                    Indicator.IsVisible = true;
                    // A copy of the session user, so the session keeps its flags until the server
                    // accepts the change.
                    UserClient entityJson = Newtonsoft.Json.JsonConvert.DeserializeObject<UserClient>(Newtonsoft.Json.JsonConvert.SerializeObject(Session.ConnectedUser));
                    entityJson.MarketingPrivacy = MarketingGDPR.IsToggled;
                    entityJson.NewsletterPrivacy = NewsetterGDPR.IsToggled;
                    ParamsIn param = new ParamsIn { EntityName = "UserClient", EntityJson = entityJson };
                    WSResult result = await ServiceClient.SendData(Session.AUTH_TOKEN, "UpsertEntity", param);
                    // When the result has no Status, the popup stays open and the session keeps
                    // its old flags, so the user can retry.
                    if(result.Status) {
                        Session.ConnectedUser.MarketingPrivacy = MarketingGDPR.IsToggled;
                        Session.ConnectedUser.NewsletterPrivacy = NewsetterGDPR.IsToggled;
                        await Navigation.PopPopupAsync();
                    }                    
                }
                else {
                    // A null, empty or whitespace-only entry gets a toast and nothing is sent.
                    if (!string.IsNullOrEmpty(codeEntry.Text) && !string.IsNullOrWhiteSpace(codeEntry.Text)) {
                        // The comparison ignores case, so an entry of "ab12" matches a stored code
                        // of "AB12".
                        if (codeEntry.Text.ToLower().Equals(Session.ConnectedUser.Code.ToLower())) {
                            Indicator.IsRunning = true;
                            Indicator.IsVisible = true;
                            // The request carries only the connected user's Id.
                            DeleteUserParam DeleteUser = new DeleteUserParam(Session.ConnectedUser.Id);
                            WSResult result = await ServiceClient.SendData(Session.AUTH_TOKEN, "DeleteUserAccount", DeleteUser);
                            if(result.Status) {
                                // The stored session is dropped, so the sign-in page does not
                                // restore the deleted account. It becomes the main page before the
                                // popups are removed, so that nothing behind the popup stays
                                // reachable for the deleted account.
                                GDPRPopup.User = string.Empty;
                                Application.Current.MainPage = new LoginPage();
                                await Navigation.PopAllPopupAsync();
                            }
                        }
                        else {
                            DependencyService.Get<IGetToast>().GetToast(
                                    "Il codice inserito non è corretto!",
                                    "",
                                    false);
                            
                        }
                    }
                    else {
                        DependencyService.Get<IGetToast>().GetToast(
                                "Inserire il codice per la conferma!",
                                "",
                                false);
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception on either path, including one from the server call, is logged and
                // leaves the popup open.
                Logger.INSTANCE.Log("Errore nell'upsert privacy utente",
                                    ex,
                                    "JaldaVex.popup.PrivacyPopup",
                                    "OnClickedPrivacy()");
            }
            finally
            {
                // This runs on every path, including the toast cases where the indicator was never
                // shown.
                Indicator.IsVisible = false;
                Indicator.IsRunning = false;
            }
        }

        async void ClosePopup(object sender, EventArgs e)
        {
            await Navigation.PopPopupAsync();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Each time the popup appears, the switches are reset to the session's saved values,
            // so toggles that were never confirmed are discarded.
            MarketingGDPR.IsToggled = Session.ConnectedUser.MarketingPrivacy;
            NewsetterGDPR.IsToggled = Session.ConnectedUser.NewsletterPrivacy;
        }
    }
}
