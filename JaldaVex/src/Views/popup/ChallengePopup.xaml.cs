/*
 * Shows a popup with challenge text and a social link, both read from the session's application
 * parameters. The user can open the link in the system browser, start a web view page, or dismiss
 * the popup. The challenge handler pushes the modal page first and removes the popup afterwards,
 * and it hides the indicator whatever the outcome.
 */
using JaldaVex.Services;
using Rg.Plugins.Popup.Extensions;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace JaldaVex.Views.popup
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class ChallengePopup : Rg.Plugins.Popup.Pages.PopupPage
	{
		public ChallengePopup()
		{
			InitializeComponent();
			TextChallenge.Text = JaldaVex.Services.Session.ApplicationParameters["MainPage_PopupTextChallenge"].Value;
			// The label shows the same parameter value that OnChallengeLinkTapped opens as a URI.
			LinkChallenge.Text = JaldaVex.Services.Session.ApplicationParameters["MainPage_LinkSocialChallenge"].Value;
		}

		#region Eventi
		private void OnChallengeLinkTapped(object sender, EventArgs e)
		{
			// The parameter must hold an absolute URI string, or the Uri constructor throws here,
			// outside any try block.
			Xamarin.Forms.Device.OpenUri(new Uri(JaldaVex.Services.Session.ApplicationParameters["MainPage_LinkSocialChallenge"].Value));
		}

		private async void OnCloseClicked(object sender, EventArgs e)
		{
			await Navigation.PopPopupAsync();
		}

		private async void OnChallengeClicked(object sender, EventArgs e)
		{
			try
			{
				// If this push throws, the pop below is skipped, so the popup stays open and the
				// error is only logged.
				await Navigation.PushModalAsync(new WebViewPage());
				//Chiudo la popup
				await Navigation.PopPopupAsync();
			}
			catch (Exception ex)
			{
				Logger.INSTANCE.Log("Errore nell'avvio della challenge page", ex, "JaldaVex.popup.ChallengePopup", "OnChallengeClicked()");
			}
			finally
			{
				// This runs on success and on failure, so the indicator is stopped and hidden
				// either way.
				Indicator.IsVisible = false;
				Indicator.IsRunning = false;
			}
		}

		private async void ClosePopup(object sender, EventArgs e)
		{
			await Navigation.PopPopupAsync();
		}
		#endregion

		#region Eventi Overridati
		protected override void OnAppearing()
		{
			base.OnAppearing();
		}
		#endregion
	}
}
