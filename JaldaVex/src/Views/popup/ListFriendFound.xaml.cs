/*
 * Shows a list of found users in a popup; tapping one opens an AddFriendPopup for that user, and
 * back closes every open popup.
 */
using JaldaVex.Models;
using Rg.Plugins.Popup.Pages;


using System.Runtime.CompilerServices;
using Rg.Plugins.Popup.Animations;
using Rg.Plugins.Popup.Extensions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
namespace JaldaVex.Views.popup {
    [Xamarin.Forms.Xaml.XamlCompilationAttribute(Xamarin.Forms.Xaml.XamlCompilationOptions.Compile)]
    public partial class ListFriendFound : Rg.Plugins.Popup.Pages.PopupPage {
        
        public ListFriendFound(UserClientList friendList) {
            this.InitializeComponent();
            // Assigned after InitializeComponent, which creates the friendListFound element.
            this.friendListFound.ItemsSource = friendList.ListItems;
        }

        private async void OnBackPressed(object o, System.EventArgs e) {
            // Closes all popups on the stack with animation, including any AddFriendPopup opened
            // from here.
            await Navigation.PopAllPopupAsync(true);
        }


        private async void OnTapItem(object sender, System.EventArgs e) {
            // The tapped user comes from the gesture's parameter and is passed along with its
            // image URI.
            await this.Navigation.PushPopupAsync(new AddFriendPopup((UserClient)(e as TappedEventArgs).Parameter, ((UserClient)(e as TappedEventArgs).Parameter)?.ImgUri));
        }
    }
}
