/*
 * Shows the signed-in user's vehicles one at a time, with buttons to step through them, mark one
 * as in use, delete it, add a new one or add an image, plus a rotating banner and rough kilometre
 * and driving-hour bands. Vehicle data lives in Session: refreshVehicleUserList loads the user's
 * VehicleUserClient records into Session.VehicleUserList and picks the IsDefault one as
 * Session.CurrentUserCar, and carousel is pointed at that same list. CurrentUserVehicle is the
 * vehicle on screen; OnPrev and OnNext move it through carousel, and setButtonVehicleColor or
 * refreshCarouselPosition restyle the button by comparing it with the default vehicle. The actual
 * changes are made through popups, and a MessagingCenter message reruns refreshCarousel after a
 * vehicle change.
 */
using JaldaVex.Helpers;
using JaldaVex.Models;
using JaldaVex.Services;
using JaldaVex.Views.popup;
using JaldaVex.Views.UImodel;
using Newtonsoft.Json;
using Rg.Plugins.Popup.Extensions;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace JaldaVex.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DatiAuto : ContentPage
    {
        /// <summary>
        /// Last driving time read by refreshDatiKMDriving, built from the server's DrivingTime in
        /// seconds.
        /// </summary>
        TimeSpan elapsed;
        /// <summary>
        /// Points at Session.VehicleUserList once setButtonVehicleColor or refreshCarouselPosition
        /// has run, so indexes found here are also used to index Session.VehicleUserList.
        /// </summary>
        List<VehicleUserClient> carousel = new List<VehicleUserClient>();
        /// <summary>
        /// The vehicle currently shown, which is not necessarily the one in use
        /// (Session.CurrentUserCar).
        /// </summary>
        VehicleUserClient CurrentUserVehicle;
        public DatiAuto()
        {
            InitializeComponent();
            PageHelper.EnsureTopPadding(this);
                   
            if (Device.RuntimePlatform == Device.iOS)
            {
                this.Icon = "car_tool.png";
                CurrentCarBtn.WidthRequest = 200;
                addBtn.CornerRadius = 20;
            }

            testAlertLbl.IsVisible = false;
            // A label marks the page when the app is pointed at the test service address.
            if (Session.Base_Url.Equals("https://test-service.example/api/WebServices"))
            {
                testAlertLbl.Text = " TESTING ";
                testAlertLbl.IsVisible = true;
            }

            refreshCarousel();
            // The consumption section is shown only when this application parameter converts to
            // true with Convert.ToBoolean.
            slConsumo.IsVisible = Convert.ToBoolean(Session.ApplicationParameters["UI_Statistics_Show_Consumption"].Value);
            CurrentCarBtn.Clicked += CurrentBtn_Clicked;
            // Subscribed once in the constructor rather than in OnAppearing, so a vehicle change
            // broadcast while the page is hidden still refreshes it.
            MessagingCenter.Subscribe<Object>(this, "MESSAGING_CENTER_VEHICLE_CHANGED", (obj) =>
            {
                refreshCarousel();
            });
        }

      
        /// <summary>
        /// Requests the first page (Session.PAGING_SIZE_SMALL records) of VehicleUserClient rows
        /// filtered by the connected user's Id, then shows the current vehicle's images.
        /// </summary>
        async Task refreshVehicleUserList()
        {
            Dictionary<string, string> filter = new Dictionary<string, string>();
            filter.Add("UserId", Session.ConnectedUser.Id.ToString());
            var filterString = Session.OnStringHashtable(filter);

            ParamsIn recordList = new ParamsIn()
            {
                Id = 0,
                EntityName = "VehicleUserClient",
                Page = 1,
                PageSize = Session.PAGING_SIZE_SMALL,
                strFilters = filterString
            };

            var resultVehicle = await ServiceClient.GetData(Session.AUTH_TOKEN, "SelectRecord", recordList, "sParamsIn");
            if (resultVehicle.Status && resultVehicle.Object != null)
            {
                VehicleUserClient.RootUserVehicleObject vehicleUserObj = JsonConvert.DeserializeObject<VehicleUserClient.RootUserVehicleObject>(resultVehicle.Object.ToString());
                if (vehicleUserObj != null)
                {
                    // An empty result leaves the previous Session list and current car in place
                    // instead of clearing them.
                    if (vehicleUserObj.ListItems.Count > 0)
                    {
                        Session.VehicleUserList = vehicleUserObj.ListItems;
                        // Becomes null when no vehicle is flagged IsDefault, which skips the image
                        // block below.
                        Session.CurrentUserCar = Session.VehicleUserList.Where(v => v.IsDefault == true).ToList().FirstOrDefault();

                    }
                }
            }
            

            // verifico se il veicolo ha immagini e mostro le immagini
            if (Session.CurrentUserCar?.ImgUri != null && Session.CurrentUserCar.ImgUri.Count > 0)
            {
                if (!string.IsNullOrEmpty(string.Format("{0}?v={1}", Session.CurrentUserCar.ImgUri.LastOrDefault(), DateTime.Now.Hour)))
                {
                    // Appending the current hour as a query parameter makes the source string
                    // differ from hour to hour, e.g. ".../img.jpg?v=14" at 14:xx.
                    CurrentVehicleImage.Source = string.Format("{0}?v={1}", Session.CurrentUserCar.ImgUri.LastOrDefault(), DateTime.Now.Hour);
                }
                else
                {
                    CurrentVehicleImage.Source = Session.CurrentUserCar.ImgUri.FirstOrDefault() ?? "";
                }

                // A last image ending in car.png is treated as the default picture, so the
                // empty-gallery view is shown instead of thumbnails.
                if (Session.CurrentUserCar.ImgUri.LastOrDefault().EndsWith("car.png"))
                {
                    EmptyGallery.IsVisible = true;
                    ImageList.IsVisible = false;
                    ImageList.Children.Clear();
                }
                else
                {
                    // Children are cleared first so repeated refreshes do not add the same
                    // thumbnails twice.
                    ImageList.Children.Clear();
                    imageGallery.IsVisible = true;
                    ImageList.IsVisible = true;
                    EmptyGallery.IsVisible = false;
                    foreach (var url in Session.CurrentUserCar.ImgUri)
                    {
                        ImageList.Children.Add(new ImageItem(url));
                    }
                }

            }
        }


        #region banner
        private void Banner_OnBannerChanged(object sender, BannerEventArgs e)
        {
            updateBanner(e.CurrentPosition);
        }

        /// <summary>
        /// Runs on the main thread because banner changes can be raised from other threads, and UI
        /// properties must be set there.
        /// </summary>
        private void updateBanner(int position)
        {

            Device.BeginInvokeOnMainThread(() =>
            {
                try
                {
                    imageBanner.Source = null;
                    //-----------------evito che il componente faccia la cache
                    imageBanner.Source = string.Empty;
                    // Any exception, such as a position outside Banners, is swallowed and leaves
                    // the image empty.
                    imageBanner.Source = ImageSource.FromResource(BannerManager.Instance.Banners[position].ImageUrl);

                }
                catch (Exception)
                {

                }
            });
        }


        private async void CurrentBtn_Clicked(object sender, EventArgs e)
        {
            // The popup gets the shown vehicle but is only pushed when that vehicle differs from
            // the one in use.
            var popup = new SetCurrentVehiclePopup(CurrentUserVehicle);
            
            if (CurrentUserVehicle != Session.CurrentUserCar)
            {
                popup.BindingContext = CurrentUserVehicle;
                await Navigation.PushPopupAsync(popup);
            }
        }


        private void OnPrev(object sender, EventArgs e)
        {
            // FindIndex returns -1 when the shown vehicle is not in carousel; then current > 0 is
            // false and nothing moves.
            int current = carousel.FindIndex(c => c == CurrentUserVehicle);

            if (current > 0)
            {
                CurrentUserVehicle = carousel[current - 1];
                VehicleBrandLbl.Text = CurrentUserVehicle.Vehicle.VehicleBrand.Name;
                VehicleModelLbl.Text = CurrentUserVehicle.Vehicle.VehicleModel.Name;
                VehicleAlimLbl.Text = CurrentUserVehicle.Vehicle.VehicleVersion.Name;

                setButtonVehicleColor();
            }
        }

        private void OnNext(object sender, EventArgs e)
        {
            // With 3 vehicles max is 2, so at index 2 nothing moves; if the shown vehicle is not
            // found (-1), the first vehicle is shown; with an empty list max is -1 and nothing
            // happens.
            int max = carousel.Count - 1;

            int current = carousel.FindIndex(c => c == CurrentUserVehicle);
            if (current < max)
            {
                CurrentUserVehicle = carousel[current + 1];
                VehicleBrandLbl.Text = CurrentUserVehicle.Vehicle.VehicleBrand.Name;
                VehicleModelLbl.Text = CurrentUserVehicle.Vehicle.VehicleModel.Name;
                VehicleAlimLbl.Text = CurrentUserVehicle.Vehicle.VehicleVersion.Name;

                setButtonVehicleColor();
            }
        }
        #endregion

        #region metodo di refresh generale
        void setButtonVehicleColor()
        {
            try
            {
                // Re-points carousel at the Session list so later index lookups stay aligned with
                // it.
                carousel = Session.VehicleUserList;
                // When no vehicle is IsDefault, the vehicle shown is not the one in use.
                if (CurrentUserVehicle.Guid == Session.VehicleUserList.Where(v => v.IsDefault == true).FirstOrDefault()?.Guid)
                {
                    CurrentCarBtn.BackgroundColor = Color.White;
                    CurrentCarBtn.TextColor = Color.FromHex("#349800");
                    CurrentCarBtn.IsEnabled = false;
                    DeleteImg.IsVisible = false;

                    if (Device.RuntimePlatform == Device.iOS)
                    {
                        // The iOS text is padded with spaces, while the other platforms get the
                        // bare text.
                        CurrentCarBtn.Text = "  Veicolo in uso  ";
                    }
                    else
                    {
                        CurrentCarBtn.Text = "Veicolo in uso";
                    }
                }
                else
                {
                    CurrentCarBtn.BackgroundColor = Color.FromHex("#349800");
                    CurrentCarBtn.TextColor = Color.White;
                    CurrentCarBtn.IsEnabled = true;
                    DeleteImg.IsVisible = true;

                    if (Device.RuntimePlatform == Device.iOS)
                    {
                        CurrentCarBtn.Text = "  Usa questo veicolo  ";
                    }
                    else
                    {
                        CurrentCarBtn.Text = "Usa questo veicolo";
                    }
                }
            }
            catch (Exception)
            {

            }
        }


        private async void DeleteCar(object o, EventArgs e)
        {

            // The index from carousel is used on Session.VehicleUserList, which relies on both
            // being the same list and on the shown vehicle being in it.
            var position = carousel.FindIndex(c => c == CurrentUserVehicle);
            var vehicle = Session.VehicleUserList[position];
            // The single-vehicle check comes first, so a lone vehicle gets that message even
            // though it is also the one in use.
            if (Session.VehicleUserList.Count == 1)
            {
                DependencyService.Get<IGetToast>().GetToast("Questo è il tuo unico veicolo, non puoi eliminarlo", "", false);
            }
            else if (CurrentUserVehicle.Guid == Session.CurrentUserCar.Guid)
            {
                DependencyService.Get<IGetToast>().GetToast("Non è possibile eliminare il veicolo in uso", "", false);
            }
            else
            {
                // Deletion itself is left to DeleteCarPopup, which receives the vehicle at the
                // shown position.
                await Navigation.PushPopupAsync(new DeleteCarPopup(vehicle));
            }

        }

        /// <summary>
        /// Asks for instant statistics of the current vehicle between the user's creation date and
        /// last access (both as yyyyMMdd), then maps kilometres and hours onto the bands in
        /// Session.Range.
        /// </summary>
        async Task refreshDatiKMDriving()
        {
            
            Dictionary<string, string> filter = new Dictionary<string, string>();
            filter.Add("VehicleUserId", Session.CurrentUserCar?.Id.ToString());
            filter.Add("dateFrom", Session.ConnectedUser.CreationDate.ToString("yyyyMMdd"));
            filter.Add("dateTo", Session.ConnectedUser.LastDateAccess.ToString("yyyyMMdd"));
            var filterString = Session.OnStringHashtable(filter);

            ParamsIn paramsIn = new ParamsIn()
            {
                strFilters = filterString
            };

            var result = await ServiceClient.GetData(Session.AUTH_TOKEN, "GetInstantStatistics", paramsIn, "sParamsIn");

            if (result.Status && result.Object != null)
            {

                InstantStatisticsClient instantStistics = JsonConvert.DeserializeObject<InstantStatisticsClient>(result.Object.ToString());

                if (instantStistics.EsimatedKM > 0)
                {

                    for (int i = 0; i < Session.Range.DatiAutoKm.Count; i++)
                    {
                        // Session.Range.DatiAutoKm is read as an ascending list of bounds. With
                        // bounds 1000, 5000, 10000: 500 km gives "meno di 1.000 Km", 3000 gives
                        // "1.000 - 5.000 Km", and 10000 or 12000 give "oltre 10.000 Km". A value equal
                        // to a bound falls into the next band, so 5000 gives "5.000 - 10.000 Km".
                        if (Convert.ToInt32(instantStistics.EsimatedKM) >= (Session.Range.DatiAutoKm[Session.Range.DatiAutoKm.Count - 1]))
                        {
                            kmAutoLbl.Text = "oltre " + Session.Range.DatiAutoKm[Session.Range.DatiAutoKm.Count - 1].ToString("N0") + " Km";
                            break;
                        }
                        else
                        {
                            if (Convert.ToInt32(instantStistics.EsimatedKM) < (Session.Range.DatiAutoKm[i]))
                            {
                                if (i != 0)
                                {
                                    kmAutoLbl.Text = Session.Range.DatiAutoKm[i - 1].ToString("N0") + " - " + Session.Range.DatiAutoKm[i].ToString("N0") + " Km";
                                    break;
                                }
                                else
                                {
                                    kmAutoLbl.Text = "meno di " + Session.Range.DatiAutoKm[i].ToString("N0") + " Km";
                                    break;
                                }
                            }
                        }
                    }

                }
                else
                {
                    kmAutoLbl.Text = "Dati non disponibili";
                }


                // The server value is taken as seconds; 90061 gives 1 day, 1 hour, 1 minute, 1
                // second.
                elapsed = new TimeSpan(0, 0, instantStistics.DrivingTime);
                // Minutes and seconds are dropped: 90061 seconds gives 1 + 1*24 = 25 hours,
                // compared with the DatiAutoOre bounds the same way as kilometres.
                var totalHours = elapsed.Hours + (elapsed.Days * 24);
                // Any whole minute counts as data, so 1800 seconds gives 0 hours and falls into
                // the lowest band, while under 60 seconds shows "Dati non disponibili".
                if (elapsed.Minutes > 0 || (elapsed.Hours) > 0 || elapsed.Days > 0)
                {

                    for (int i = 0; i < Session.Range.DatiAutoOre.Count; i++)
                    {
                        if (totalHours >= (Session.Range.DatiAutoOre[Session.Range.DatiAutoOre.Count - 1]))
                        {
                            OreTotaliLbl.Text = "oltre " + Session.Range.DatiAutoOre[Session.Range.DatiAutoOre.Count - 1].ToString("N0") + " ore";
                            break;
                        }
                        else
                        {
                            if (totalHours < (Session.Range.DatiAutoOre[i]))
                            {
                                if (i != 0)
                                {
                                    OreTotaliLbl.Text = Session.Range.DatiAutoOre[i - 1].ToString("N0") + " - " + Session.Range.DatiAutoOre[i].ToString("N0") + " ore";
                                    break;
                                }
                                else
                                {
                                    OreTotaliLbl.Text = "meno di " + Session.Range.DatiAutoOre[i].ToString("N0") + " ore";
                                    break;
                                }
                            }
                        }
                    }

                }
                else
                {
                    OreTotaliLbl.Text = "Dati non disponibili";
                }

                // Session keeps the label text (the band, not a number) for use elsewhere; on a
                // failed request it gets "0" instead.
                Session.EstimatedKM = kmAutoLbl.Text;
                Session.DrivingTime = OreTotaliLbl.Text;

                lbKmPercorsi.IsVisible = true;
                lbTempoGuida.IsVisible = true;
                kmAutoLbl.IsVisible = true;
                OreTotaliLbl.IsVisible = true;

            }
            else
            {
                kmAutoLbl.Text = "Dati non disponibili";
                OreTotaliLbl.Text = "Dati non disponibili";
                lbKmPercorsi.IsVisible = true;
                lbTempoGuida.IsVisible = true;
                kmAutoLbl.IsVisible = true;
                OreTotaliLbl.IsVisible = true;

                Session.EstimatedKM = "0";
                Session.DrivingTime = "0";
            }
        }


        private async void OnPlusButtonClicked(object o, EventArgs e)
        {
            AddCar addCarPopup = new AddCar(false);
            await Navigation.PushPopupAsync(addCarPopup);
        }
        #endregion
        #region eventi base
        /// <summary>
        /// Subscribing here and unsubscribing in OnDisappearing keeps exactly one handler attached;
        /// adding it on every appearance alone would stack handlers on the shared instance.
        /// </summary>
        protected override void OnAppearing()
        {
            base.OnAppearing();
            // The page subscribes to the shared BannerManager instance while it is shown.
            BannerManager.Instance.OnBannerChanged += Banner_OnBannerChanged;
            updateBanner(0);
            refreshCarouselPosition();
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            BannerManager.Instance.OnBannerChanged -= Banner_OnBannerChanged;
        }

        private void TapGestureRecognizer_Tapped(object sender, EventArgs e)
        {
            // Opens the redirect link of the banner at BannerManager's current position; the Uri
            // constructor throws if that link is null or not a valid absolute URI.
            Device.OpenUri(new Uri(BannerManager.Instance.Banners[BannerManager.Instance.CurrentPosition].RedirectToUrL));
        }

        /// <summary>
        /// Restyles the button like setButtonVehicleColor, but with the same unpadded text on every
        /// platform.
        /// </summary>
        void refreshCarouselPosition()
        {
            carousel = Session.VehicleUserList;
            // Unlike setButtonVehicleColor, this is not wrapped. With no default vehicle nothing
            // is shown, and the button reads as in use.
            if (CurrentUserVehicle?.Guid == Session.VehicleUserList.Where(v => v.IsDefault == true).FirstOrDefault()?.Guid)
            {
                CurrentCarBtn.Text = "Veicolo in uso";
                CurrentCarBtn.BackgroundColor = Color.White;
                CurrentCarBtn.TextColor = Color.FromHex("#349800");
                CurrentCarBtn.IsEnabled = false;
                DeleteImg.IsVisible = false;
            }
            else
            {
                CurrentCarBtn.Text = "Usa questo veicolo";
                CurrentCarBtn.BackgroundColor = Color.FromHex("#349800");
                CurrentCarBtn.TextColor = Color.White;
                CurrentCarBtn.IsEnabled = true;
                DeleteImg.IsVisible = true;
            }
        }

        private async void OnSendImageVehicleClicked(object sender, EventArgs e)
        {
            string message = "Vuoi aggiungere un'immagine?";
            ImageSource img = CurrentVehicleImage.Source;
            // The current vehicle image is passed so the confirmation popup can show it next to
            // the question.
            await Navigation.PushPopupAsync(new ConfirmChangeImagePopup(message, img, false));
        }
        #endregion
    }

}
