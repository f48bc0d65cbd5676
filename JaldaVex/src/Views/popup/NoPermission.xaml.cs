/*
 * Shows a popup reporting a missing permission with the caller's title and message, letting the
 * user open the app settings or dismiss it; both buttons close every open popup.
 */
using Plugin.Permissions;
using Rg.Plugins.Popup.Extensions;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace JaldaVex.Views.popup
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class NoPermission : Rg.Plugins.Popup.Pages.PopupPage
    {
        public NoPermission(bool showActivate, string title, string message)
        {
            InitializeComponent();

            // When showActivate is false, the confirm button is hidden, so the user cannot reach
            // the settings from here.
            btConfirm.IsVisible = showActivate;
            lbTitle.Text = title;
            lbMessage.Text = message;
        }

        private async void btConfirmClicked(object sender, EventArgs e)
        {
            CrossPermissions.Current.OpenAppSettings();

            // This pops all popups, not only this one.
            await Navigation.PopAllPopupAsync();
        }

		private async void btCancelClicked(object sender, EventArgs e)
		{
            await Navigation.PopAllPopupAsync();
		}
	}
}
