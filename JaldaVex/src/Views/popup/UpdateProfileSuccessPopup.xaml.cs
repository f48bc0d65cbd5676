/*
 * Defines a compiled-XAML popup page whose handler dismisses the popup stack.
 */
namespace JaldaVex.Views.popup
{
    using System;
    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;
    using Rg.Plugins.Popup.Pages;
    using Rg.Plugins.Popup.Services;
    using Rg.Plugins.Popup.Extensions;

    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class UpdateProfileSuccessPopup : PopupPage
    {
        public UpdateProfileSuccessPopup()
        {
            // Builds the layout declared in the XAML file.
            InitializeComponent();
        }

        async void OnBackPressed(object o, EventArgs e)
        {
            // Closes every open popup, not just this one.
            await Navigation.PopAllPopupAsync();
        }
    }
}
