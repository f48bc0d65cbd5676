using JaldaVex.Helpers;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace JaldaVex.Views
{
    /// <summary>
    /// The onboarding guide: on a first start App shows it before the login; from Setting it opens
    /// as a modal guide.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TutorialPage : ContentPage
    {
        private readonly bool fromSettings;

        public TutorialPage(bool fromSettings = false)
        {
            InitializeComponent();
            PageHelper.EnsureTopPadding(this);
            this.fromSettings = fromSettings;
            if (fromSettings)
                StartBtn.Text = "Chiudi";
        }

        async void OnStartClicked(object sender, EventArgs e)
        {
            if (fromSettings)
            {
                await Navigation.PopModalAsync();
                return;
            }
            App.Tutorial = false;
            Application.Current.MainPage = new LoginPage();
        }
    }
}
