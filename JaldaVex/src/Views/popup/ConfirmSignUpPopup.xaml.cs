/*
 * Shows the email of a pending sign-up for confirmation. Confirming first checks connectivity,
 * then opens the GDPR popup with the same user, while an activity indicator runs. Going back
 * closes this popup.
 */
using Rg.Plugins.Popup.Extensions;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using JaldaVex.Models;
using Plugin.Connectivity;
using JaldaVex.Services;

namespace JaldaVex.Views.popup
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ConfirmSignUpPopup : Rg.Plugins.Popup.Pages.PopupPage
    {
        
        /// <summary>
        /// Set once in the constructor; it supplies the shown email and is handed on to GDPRPopup.
        /// </summary>
        private UserClient user;
            
        public ConfirmSignUpPopup(UserClient user)
        {
            this.InitializeComponent();
            this.user = user;
            emailLbl.Text = this.user.Email;
        }

        private async void SignUpClicked(object o, EventArgs e)
        {
            AlertLbl.IsVisible = false;
            // Only blocks when the connectivity plugin is supported and reports no connection; on
            // unsupported platforms the flow continues.
            if (CrossConnectivity.IsSupported && CrossConnectivity.Current.IsConnected == false)
            {
                AlertLbl.Text = "Connessione internet assente";
                AlertLbl.IsVisible = true;
            }
            else {
                try {
                    indicator.IsVisible = true;
                    indicator.IsRunning = true;
                    await Navigation.PushPopupAsync(new GDPRPopup(0,this.user));
                }
                catch (Exception ex) {
                    // Failures are only logged; AlertLbl stays hidden, so the user sees no
                    // message.
                    Logger.INSTANCE.Log("Registrazione utente fallita", 
                        ex, "JaldaVex.Views.SignUpPage", "OnSignUpButtonClicked");
                }
                finally
                {
                    // Runs on success or failure, so the indicator never stays spinning.
                    indicator.IsRunning = false;
                    indicator.IsVisible = false;
                }
            }
        }

        private async void OnBackClicked(object sender, EventArgs e)
        {
            await Navigation.PopPopupAsync();
        }
    }
}
