/*
 * A confirmation popup for switching between passenger and driver mode. The constructor stores the
 * chosen mode and wires the accept button to broadcast that flag through MessagingCenter.
 * OnAppearing fills the button and label text for that mode. The cancel handler closes the popup.
 */
using System;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Extensions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace JaldaVex.Views.popup
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CheckStatusDriver : PopupPage
    {
        /// <summary>
        /// Both the click handler and OnAppearing read this field when they run, so a later change
        /// alters the text and the value sent.
        /// </summary>
        public bool ispassenger = false;

        public CheckStatusDriver(bool isPassenger)
        {
            // This call must come first, because AcceptDriverBtn stays null until the XAML has
            // been loaded.
            InitializeComponent();
            ispassenger = isPassenger;

            if (ispassenger == true)
            {


                AcceptDriverBtn.Clicked += (o, e) =>
                {
                    // Any subscriber to this message key receives the current mode flag; this
                    // handler leaves the popup open.
                    MessagingCenter.Send<object, bool>(this, "MESSAGING_CENTER_SWIPE_EVENT", ispassenger);

                };

            }
            else if (ispassenger == false)
            {
                AcceptDriverBtn.Clicked += (o, e) =>
                {
                    MessagingCenter.Send<object, bool>(this, "MESSAGING_CENTER_SWIPE_EVENT", ispassenger);

                };

            }


        }

        public async void OnCancelClicked(object o, EventArgs e)
        {

            // Removes the topmost page from the popup navigation stack.
            await Navigation.PopPopupAsync();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            if (ispassenger == true)
            {
                AcceptDriverBtn.Text = "Sì, sono un passeggero";
                // On iOS the same text gets leading and trailing spaces.
                if (Device.RuntimePlatform == "iOS"){
                    AcceptDriverBtn.Text = "  Sì, sono un passeggero  ";
                }
                popupDrivenLbl.Text = "Vuoi passare alla modalità Passeggero?";
            }
            else if (ispassenger == false)
            {
                AcceptDriverBtn.Text = "Sì, sono il guidatore";
                if (Device.RuntimePlatform == "iOS"){
                    AcceptDriverBtn.Text = "  Sì, sono il guidatore  ";
                }
                popupDrivenLbl.Text = "Vuoi passare alla modalità a Guidatore?";
            }

        }
    }
}
