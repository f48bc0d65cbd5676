/*
 * Opens a web page inside the app: the constructor reads the link from the session's application
 * parameters into the WebView, and the close button pops the page, which therefore must have been
 * pushed modally.
 */
using JaldaVex.Helpers;
using JaldaVex.Services;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace JaldaVex.Views
{
    /// <summary>
    /// Shows the social challenge link (parameter MainPage_LinkSocialChallenge) inside the app.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class WebViewPage : ContentPage
    {
        public WebViewPage()
        {
            InitializeComponent();
            PageHelper.EnsureTopPadding(this);
            ChallengeView.Source = Session.ApplicationParameters["MainPage_LinkSocialChallenge"].Value;
        }

        async void OnCloseClicked(object sender, EventArgs e)
        {
            await Navigation.PopModalAsync();
        }
    }
}
