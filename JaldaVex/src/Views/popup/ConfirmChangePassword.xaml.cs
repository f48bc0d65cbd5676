/*
 * Confirmation popup whose back button closes the whole popup stack rather than only itself.
 */
using System;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Extensions;
using Rg.Plugins.Popup.Services;

namespace JaldaVex.Views.popup
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ConfirmChangePassword : PopupPage
    {
        public ConfirmChangePassword()
        {
            InitializeComponent();
        }

        private async void OnBackBtn(object sender, EventArgs e)
        {
            // PopAllPopupAsync removes every open popup, so any popups shown beneath this one
            // close too, returning to the underlying page.
            await Navigation.PopAllPopupAsync();
        }
    }
}
