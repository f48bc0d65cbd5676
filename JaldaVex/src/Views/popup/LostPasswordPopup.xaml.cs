/*
 * Collects an email address and asks a remote service to start password recovery for it. The send
 * handler checks the entry, then disables both buttons and shows the activity indicator while it
 * awaits ServiceClient.SendData. It closes the popup on success and shows the service's message on
 * failure. The finally block restores the controls whatever the outcome, so the user can try
 * again.
 */
using JaldaVex.Models;
using JaldaVex.Services;
using Rg.Plugins.Popup.Extensions;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace JaldaVex.Views.popup
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LostPasswordPopup : Rg.Plugins.Popup.Pages.PopupPage
    {
        public LostPasswordPopup()
        {
            InitializeComponent();
        }

        private async void SendMailClicked(object sender, EventArgs e)
        {
            // Whitespace-only input such as "   " counts as empty: it only reveals the check
            // label, and no request is sent.
            if (string.IsNullOrEmpty(emailEntry.Text) || string.IsNullOrWhiteSpace(emailEntry.Text))
            {
                this.CheckLbl.IsVisible = true;
            }
            else
            {
                this.CheckLbl.IsVisible = false;
                try
                {
                    // Both buttons stay disabled while the request is awaited, so a second send or
                    // a cancel cannot start until the call ends.
                    btSend.IsEnabled = false;
                    btCancel.IsEnabled = false;
                    this.indicator.IsRunning = true;
                    this.indicator.IsVisible = true;
                    emailEntry.Keyboard = Keyboard.Email;

                    //Lista con i dati di cui ho bisogno
                    ParamsRecoveryPws RecoveryPasswordUser = new ParamsRecoveryPws()
                    {
                        Email = emailEntry.Text
                    };

                    WSResult result = await ServiceClient.SendData("YOUR_SERVICE_APP_KEY", "RecoveryPassword", RecoveryPasswordUser);
                    if (result.Status == true)
                    {
                        await Navigation.PopPopupAsync();
                    }
                    else
                    {
                        // Falls back to a fixed text when the service returns no message for the
                        // user.
                        if (!string.IsNullOrEmpty(result.MessageForUser)) { this.errorMessage.Text = result.MessageForUser; }
                        else { this.errorMessage.Text = "Errore imprevisto"; }
                    }
                }
                catch (Exception ex)
                {
                    // Exceptions are only logged, so the popup stays open and the error label
                    // keeps its previous text.
                    Logger.INSTANCE.Log("Recupero Password fallito", ex, "JaldaVex.Views.LostPasswordPopup", "SendMailClicked");
                }
                finally
                {
                    this.indicator.IsRunning = false;
                    this.indicator.IsVisible = false;
                    btSend.IsEnabled = true;
                    btCancel.IsEnabled = true;
                }
            }
        }

        private async void BackLostPasswordClicked(object sender, EventArgs e)
        {
            await Navigation.PopPopupAsync();
        }
    }
}
