/*
 * Popup shown after registration whose button closes every open popup, then replaces the app's
 * main page with a new login page.
 */
using System;
using Rg.Plugins.Popup.Extensions;
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace JaldaVex.Views.popup
{
	[XamlCompilation (XamlCompilationOptions.Compile)]
	public partial class RegistrationSuccessPopup : PopupPage
	{
		public RegistrationSuccessPopup ()
		{
			InitializeComponent ();
		}

	    async void OnSuccessRegistrationClicked(object sender, EventArgs e)
	    {
            // Awaiting this first means the main page is replaced only after the popups have
            // closed.
            await Navigation.PopAllPopupAsync();
            ((App)Application.Current).MainPage = new LoginPage();
	    }
	}
}
