/*
 * Shows a page whose add-car button opens an AddCar popup holding a reference back to this page;
 * UpdateCallerControls then swaps the button for a waiting message.
 */
using JaldaVex.Helpers;
using Rg.Plugins.Popup.Extensions;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace JaldaVex.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ChargeCar : ContentPage
    {
        public ChargeCar()
        {
            InitializeComponent();
            PageHelper.EnsureTopPadding(this);
        }

        async void OnAddCarClicked(object sender, EventArgs e)
        {
            AddCar addCar = new AddCar(true);
            // Gives the popup a handle to this page before it is shown.
            addCar.SetCallerRef(this);

            await Navigation.PushPopupAsync(addCar, true);
        }


        /// <summary>
        /// Nothing here makes the button visible again.
        /// </summary>
        public void UpdateCallerControls()
        {
            btAddCar.IsVisible = false;
            lbWaitingMessage.IsVisible = true;
        }
    }
}
