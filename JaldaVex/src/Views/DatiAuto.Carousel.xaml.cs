/*
 * Reloads the user's vehicle list and redraws the car carousel: it picks the default vehicle for
 * the brand, model and version labels, shows browse and delete controls according to how many cars
 * there are, then loads driving data and fills the consumption and period labels. Each step runs
 * only after the previous await finishes.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System.Linq;
using JaldaVex.Services;
using JaldaVex.Models;

namespace JaldaVex.Views
{
    public partial class DatiAuto : ContentPage
    {
        /// <summary>
        /// Rebuilds the carousel and labels from the list, so data changed on another page
        /// appears when the constructor's messages call it.
        /// </summary>
        private async void refreshCarousel()
        {
            //carousel stuff



            carousel.Clear();


            await refreshVehicleUserList();
            // The vehicle-choice section appears only when there are two or more vehicles.
            slUsaVettura.IsVisible = Session.VehicleUserList.Count > 1;
            this.carousel = Session.VehicleUserList;

            // With no default vehicle this is null, and the null-conditional chains below leave
            // the labels empty.
            this.CurrentUserVehicle = this.carousel.Where(v => v.IsDefault).FirstOrDefault();

            this.VehicleBrandLbl.Text = this.CurrentUserVehicle?.Vehicle?.VehicleBrand?.Name;
            this.VehicleModelLbl.Text = this.CurrentUserVehicle?.Vehicle?.VehicleModel?.Name;
            this.VehicleAlimLbl.Text = this.CurrentUserVehicle?.Vehicle?.VehicleVersion?.Name;


            // With one car or none there is nothing to browse or delete.
            if (this.carousel.Count <= 1)
            {
                this.ArrowLeft.IsVisible = false;
                this.ArrowRight.IsVisible = false;
                this.DeleteImg.IsVisible = false;
            }
            else
            {
                this.ArrowLeft.IsVisible = true;
                this.ArrowRight.IsVisible = true;
                this.DeleteImg.IsVisible = true;
            }
            this.refreshCarouselPosition();

            await refreshDatiKMDriving();
            ConsumoAutoLbl.Text = Services.Session.CurrentUserCar?.Vehicle?.AverageConsumption.ToString();
            // If CurrentUserCar is null, the start date is empty and the text reads "Dal  al "
            // followed by today's date.
            this.lbPeriodoDati.Text = "Dal " + Services.Session.CurrentUserCar?.CreationDate.ToString("dd/MM/yyyy") + " al " + DateTime.Today.ToString("dd/MM/yyyy");

            double fontsize = DependencyService.Get<Services.IGetFontSize>().IGetFontSize();
            // A font scale of 1.1 or more gives the carousel a height of 160; a smaller scale
            // leaves it unchanged.
            if (fontsize >= 1.1)
            {
                this.carouselLayout.HeightRequest = 160;
            }
        }
    }
}
