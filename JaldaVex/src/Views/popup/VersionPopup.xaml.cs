/*
 * Shows a popup offering an app update. Its button opens the store page for the running platform,
 * Android or iOS, and its back handler closes the popups.
 */
using System;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Rg.Plugins.Popup.Extensions;

namespace JaldaVex.Views.popup
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class VersionPopup : Rg.Plugins.Popup.Pages.PopupPage
    {
        public VersionPopup()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Only Android and iOS are handled; on any other platform the click does nothing.
        /// </summary>
        void UpdateBtnClicked(object o, EventArgs e)
        {
            // open store with jaldavex app
            if (Device.RuntimePlatform == "Android")
            {
                Device.OpenUri(new Uri("https://play.google.com/store/apps/details?id=it.jaldavex.droid"));
            }
            else if (Device.RuntimePlatform == "iOS")
            {
                Device.OpenUri(new Uri("https://itunes.apple.com/it/app/jaldavex/id1314465734?mt=8"));
            }
        }

        async void OnBackPressed(object o, EventArgs e)
        {
            // Pops every popup on the stack, not just this one.
            await Navigation.PopAllPopupAsync();
        }
    }
}
