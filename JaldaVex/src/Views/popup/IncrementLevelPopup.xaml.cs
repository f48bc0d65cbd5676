/*
 * A popup page built from compiled XAML that closes itself through its back handler.
 */
using Rg.Plugins.Popup.Extensions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace JaldaVex.Views.popup
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class IncrementLevelPopup : Rg.Plugins.Popup.Pages.PopupPage
    {
        public IncrementLevelPopup()
        {
            InitializeComponent();

        }

        private async void BackIncrementLevelPopup(object sender, System.EventArgs e)
        {
            // Removes the topmost popup from the popup stack, which closes this page when it is on
            // top.
            await Navigation.PopPopupAsync();
        }

    }
}
