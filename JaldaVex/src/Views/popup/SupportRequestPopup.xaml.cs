/*
 * Builds a support email from the vehicle brand, model, fuel type and note as soon as the popup is
 * constructed, sends it through the service client with the session token, then closes every open
 * popup whatever the outcome.
 */
using Rg.Plugins.Popup.Extensions;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace JaldaVex.Views.popup
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SupportRequestPopup : Rg.Plugins.Popup.Pages.PopupPage
    {
        public SupportRequestPopup(String brand, String model, String version, String note)
        {
            InitializeComponent();
            // Starting the send here means constructing the page alone sends the email, and
            // nothing awaits it.
            SendEmail(brand, model, version, note);
        }
        public async void SendEmail(string brand, string model, string version, string note)
        {
            String subject = "";
            String body = "";

            subject = "JaldaVex - Richiesta aggiunta nuovo veicolo";
            body = "Marca: "+brand+"\r\nModello: "+model+"\r\nAlimentazione: "+version+"\r\nNote: "+note;

            Models.EmailClient paramEmail = new Models.EmailClient()
            {
                UserId = Services.Session.ConnectedUser.Id,
                Subject = subject,
                Body = body,
                MailTo = Services.Session.ApplicationParameters["Email_Support_To"].Value
            };

            var result = await Services.ServiceClient.SendData(Services.Session.AUTH_TOKEN, "SendMailToSupport", paramEmail);

            // Both branches close all popups, so a failed send is not shown to the user.
            if (result.Status)
            {
                await Navigation.PopAllPopupAsync();
            }
            else
            {
                await Navigation.PopAllPopupAsync();
            }
        }

        private async void BackSupportRequestPopup(object sender, EventArgs e)
        {
            // Closes every popup in the stack, not only this one.
            await Navigation.PopAllPopupAsync();
        }
    }
}
