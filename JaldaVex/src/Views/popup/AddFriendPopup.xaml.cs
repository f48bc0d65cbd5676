/*
 * Shows a popup for sending a connection request to one user. The constructor fills the labels
 * from the user's name and wires the switch. The switch decides whether the privacy notice is
 * visible and which State value the request carries. The add handler sends the request with the
 * session token. On success it broadcasts a message and shows a confirmation; otherwise it shows
 * the server's message.
 */
using JaldaVex.Models;
using JaldaVex.Services;
using Rg.Plugins.Popup.Extensions;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace JaldaVex.Views.popup
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AddFriendPopup : PopupPage
    {
        private UserClient uc;
        string message;

        public AddFriendPopup(UserClient uc,string img)
        {
            InitializeComponent();
            this.uc = uc;
            // A null or empty image path hides the image instead of setting an empty source.
            if (String.IsNullOrEmpty(img))
                this.ProfileImage.IsVisible = false;
            else
                this.ProfileImage.Source = img;

            this.friendLbl.Text = this.uc.Name + " " + this.uc.LastName;
            this.switchLbl.Text = "Permetti a " + this.uc.Name + " " + this.uc.LastName + " di vedere i tuoi dati";
            this.privacyLbl.Text = "Da questo momento " + this.uc.Name + " " + this.uc.LastName + " potrà vedere i tuoi dati";
            // The privacy label is not hidden here, so its starting visibility comes from the
            // XAML.
            this.switchFriend.Toggled += SwitchFriend_Toggled;
        }

        private void SwitchFriend_Toggled(object sender, ToggledEventArgs e)
        {
            if (switchFriend.IsToggled)
                this.privacyLbl.IsVisible = true;
            else
                this.privacyLbl.IsVisible = false;
        }

        public async void OnAddFriendClicked(object o, EventArgs e)
        {
            try
            {
                this.indicator.IsVisible = true;
                this.indicator.IsRunning = true;
                // The notice is hidden while sending and shown again below only if the switch is
                // on.
                this.privacyLbl.IsVisible = false;


                // State 1 is the default; the switch being on raises it to 2.
                ConnectToUserClient connectParam = new ConnectToUserClient() { UserIdToConnect = this.uc.Id, State = 1 };
                if (this.switchFriend.IsToggled)
                {
                    connectParam.State = 2;
                    this.privacyLbl.IsVisible = true;
                }

                WSResult resultRequest = await ServiceClient.SendData(Session.AUTH_TOKEN, "ConnectionUsersRequest", connectParam);

                if (resultRequest.Status)
                {
                    // Subscribers to this key are notified only when the server reports success.
                    MessagingCenter.Send<AddFriendPopup>(this, "MESSAGING_CENTER_NEW_FRIEND");
                    message = "Richiesta di collegamento inviata!";
                    await Navigation.PushPopupAsync(new ConfirmMessagePopup(message, GlobalEnum.FunctionType.None, null));
                }
                else
                {
                    message = resultRequest.MessageForUser;
                    await Navigation.PushPopupAsync(new ConfirmMessagePopup(message, GlobalEnum.FunctionType.None, null));
                }
            }
            catch (Exception ex)
            {
                // A thrown exception is only logged, so no popup is shown to the user.
                Logger.INSTANCE.Log("Errore invio richiesta di amicizia", ex, "JaldaVex.Views.popup.AddFriendPopup", "OnAddFriendClicked");
            }
            finally
            {
                // Runs on every path, so the indicator never stays spinning.
                this.indicator.IsRunning = false;
                this.indicator.IsVisible = false;
            }
        }
        
        public async void OnBackBtnClicked(object o, EventArgs e)
        {
            await Navigation.PopPopupAsync();
        }
        
    }
}
