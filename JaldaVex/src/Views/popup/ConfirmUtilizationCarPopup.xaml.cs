/*
 * Shows a popup page with a message passed in by the caller, and closes it when its back button is
 * clicked.
 */
using System;
using Rg.Plugins.Popup.Extensions;
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace JaldaVex.Views.popup {
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ConfirmUtilizationCarPopup : PopupPage {
        public ConfirmUtilizationCarPopup(string message) {
            InitializeComponent();
            // This must follow InitializeComponent, which creates the lbMessage label from the
            // XAML.
            lbMessage.Text = message;
        }

        async void BackConfirmUtilizationCarClicked(System.Object sender, System.EventArgs e) {
            // This closes every open popup, not just this one.
            await Navigation.PopAllPopupAsync();
        }
    }
}
