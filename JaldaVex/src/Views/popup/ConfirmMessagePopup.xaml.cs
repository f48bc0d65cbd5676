/*
 * Shows a message with a close button and, in mode 2, a second button that asks the server to set
 * the connection with another user to none. On success it sends a refusal notice through
 * MessagingCenter and stacks a confirmation popup. On failure it stacks a popup with the server's
 * message or a fallback text. The close handler pops every open popup, so stacked popups close
 * together.
 */
using System;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Extensions;

using JaldaVex.Models;
using JaldaVex.Resources;
using JaldaVex.Services;

namespace JaldaVex.Views.popup
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class ConfirmMessagePopup : PopupPage
    {

        ConnectedUserSimpleClient otherUserClient = null;

        /// <summary>
        /// Display mode read by OnAppearing. Only the value 2 shows the interrupt button, so the
        /// constructor must set it before the page appears.
        /// </summary>
        private int switchCase = 0;

        public ConfirmMessagePopup(String message, int SwitchInt = 0, ConnectedUserSimpleClient OtherUser = null)
        {

            InitializeComponent();

            messageLbl.Text = message;
            switchCase = SwitchInt;
            otherUserClient = OtherUser;
            // On iOS the close button text is padded with spaces. In mode 2, OnAppearing
            // overwrites this text again.
            if (Device.RuntimePlatform == Device.iOS)
            {
                DeleteBtn.Text = "  Chiudi  ";
            }

        }

        public async void OnBackBtnClicked(Object o, EventArgs e)
        {
            await Navigation.PopAllPopupAsync(true);
        }

        /// <summary>
        /// Needs otherUserClient. If it was left null, reading its related user throws inside the
        /// try, and the error is only logged with no popup shown.
        /// </summary>
        public async void InterruptConnectionClicked( Object o , EventArgs ea)
        {

            String TxtWSMessage = "";

            try
            {

                // Controllo collegamenti utente
                ConnectToUserClient connectParam = new ConnectToUserClient()
                {
                    UserIdToConnect = otherUserClient.UserRelatedUser.Id,
                    State = ConnectedType.NONE
                };

                WSResult result = await ServiceClient.SendData(Session.AUTH_TOKEN, "ConnectionUsersChangeStatus", connectParam);

                if (result.Status)
                {
                    MessagingCenter.Send<ConfirmMessagePopup>(this, "MESSAGING_CENTER_FRIENDSHIP_REFUSED");

                    // The new popup is pushed over this one rather than replacing it, so this
                    // popup stays open underneath until the close handler pops all.
                    await Navigation.PushPopupAsync(new ConfirmMessagePopup("Collegamento Interrotto", GlobalEnum.FunctionType.None, null), true);
                }
                else
                {
                    // mostro il problema all'utente
                    if (result.MessageForUser != null)
                    {
                        TxtWSMessage = result.MessageForUser;
                        switchCase = GlobalEnum.FunctionType.None;
                    }
                    else
                    {
                        switchCase = GlobalEnum.FunctionType.None;
                        TxtWSMessage = "Errore imprevisto";
                    }

                    await Navigation.PushPopupAsync(new ConfirmMessagePopup(TxtWSMessage, switchCase, null), true);
                }

            }
            catch (Exception exception)
            {
                Logger.INSTANCE.Log("Aggiornamento collegamento fallito", exception, "JaldaVex.Views.popup.AcceptFriendPopup", "ConfirmBtn.Clicked");

            }

        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Mode 2 is a yes/no question: both buttons show and the message uses a smaller font.
            // Any other mode hides the interrupt button.
            if (switchCase == 2)
            {
                InterruptBtn.IsVisible = true;
                if (Device.RuntimePlatform == Device.iOS)
                {
                    DeleteBtn.Text = "  No  ";
                    InterruptBtn.Text = "  Sì  ";
                }
                else
                {
                    DeleteBtn.Text = "No";
                }
                messageLbl.FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label));
            }
            else
            {
                InterruptBtn.IsVisible = false;
                messageLbl.FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label));
            }
        }

    }
}
