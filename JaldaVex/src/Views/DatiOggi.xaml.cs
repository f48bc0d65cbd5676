/*
 * Shows today's driving statistics for the user's current vehicle, next to a rotating banner. The
 * banner handler is attached in OnAppearing and removed in OnDisappearing, so the shared
 * BannerManager only updates the image while the page is visible. Each appearance also requests
 * today's statistics from the web service. Estimated kilometres and driving hours are shown as
 * ranges taken from the threshold lists in Session.Range. A stored "INFO" setting decides whether
 * the info notice or the info icon is shown.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using JaldaVex.Helpers;
using JaldaVex.Models;
using JaldaVex.Services;
using JaldaVex.Views.popup;
using Rg.Plugins.Popup.Services;
using Rg.Plugins.Popup.Extensions;
using System.Collections.Generic;
using Newtonsoft.Json;
using Plugin.Settings.Abstractions;
using Plugin.Settings;

namespace JaldaVex.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DatiOggi : ContentPage
    {
        /// <summary>
        /// Persists across app runs, so the info notice stays hidden once dismissed.
        /// </summary>
        private static ISettings appSettings => CrossSettings.Current;

        public static bool Info
        {
            get => appSettings.GetValueOrDefault("INFO", false);
            set => appSettings.AddOrUpdateValue("INFO", value);
        }

        public DatiOggi()
        {
            this.InitializeComponent();
            PageHelper.EnsureTopPadding(this);

            InfoImageLayout.IsVisible = true;
            // Until the notice has been dismissed, it replaces the info icon.
            if (Info == false)
            {
                InfoImageLayout.IsVisible = false;
                InfoLayout.IsVisible = true;
            }

            if (Device.RuntimePlatform == "iOS") Icon = "hour_tool.png";

            testAlertLbl.IsVisible = false;
            // Marks the page visibly when the session points at the testing service endpoint.
            if (Session.Base_Url.Equals("https://testing.example/api/WebServices"))
            {
                testAlertLbl.Text = " TESTING ";
                testAlertLbl.IsVisible = true;
            }

            // The application parameter is read as a boolean text, and it decides whether the
            // consumption section is shown.
            slConsumo.IsVisible = Convert.ToBoolean(Session.ApplicationParameters["UI_Statistics_Show_Consumption"].Value);
        }

        private void Banner_OnBannerChanged(object sender, BannerEventArgs e)
        {
            updateBanner(e.CurrentPosition);
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            BannerManager.Instance.OnBannerChanged -= Banner_OnBannerChanged;
        }

        private void DeletePopupClicked(object o, EventArgs e)
        {
            // Storing true here keeps the notice hidden on every later construction of the page.
            InfoLayout.IsVisible = false;
            InfoImageLayout.IsVisible = true;
            Info = true;
        }

        private void updateBanner(int position)
        {
            // The image is only touched on the main thread. Any failure, including a position
            // outside the banner list, is swallowed and leaves the image blank or unchanged.
            Device.BeginInvokeOnMainThread(() =>
            {
                try
                {
                    imageBanner.Source = null;
                    imageBanner.Source = string.Empty;
                    imageBanner.Source = ImageSource.FromResource(BannerManager.Instance.Banners[position].ImageUrl);
                }
                catch { }
            });
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();
            // The shared BannerManager reaches this page only while it is shown.
            BannerManager.Instance.OnBannerChanged += Banner_OnBannerChanged;
            updateBanner(0);
            // Null-conditional access leaves an empty name instead of throwing when no car or
            // vehicle data is loaded.
            MarcaEModello.Text = $@"{Session.CurrentUserCar?.Vehicle?.VehicleBrand?.Name} / {Session.CurrentUserCar?.Vehicle?.VehicleModel?.Name}";

            ConsumoAutoLbl.Text = Session.CurrentUserCar?.Vehicle?.AverageConsumption.ToString();

            // Both dates are today's date in yyyyMMdd form, so the request covers only the current
            // day.
            var values = new Dictionary<string, string>
            {
                { "VehicleUserId", Session.CurrentUserCar?.Id.ToString() },
                { "dateFrom", DateTime.Now.ToString("yyyyMMdd") },
                { "dateTo", DateTime.Now.ToString("yyyyMMdd") }
            };
            // The filter dictionary is packed into one string by Session.OnStringHashtable and
            // sent as strFilters.
            string requestStr = Session.OnStringHashtable(values);

            ParamsIn paramsIn = new ParamsIn();
            paramsIn.strFilters = requestStr;

            WSResult response = await ServiceClient.GetData(Session.AUTH_TOKEN, "GetInstantStatistics", paramsIn, "sParamsIn");

            // A failed call or an empty payload sets both labels to "Dati non disponibili".
            if (response.Status == true && response.Object != null)
            {
                InstantStatisticsClient instant = JsonConvert.DeserializeObject<InstantStatisticsClient>(response.Object.ToString());

                if (instant.EsimatedKM > 0)
                {
                    // With thresholds [50, 100, 200], a value of 120 fails the top check and fails
                    // at i = 0 and i = 1. At i = 2 it gives "100 - 200 Km". A value of 30 gives
                    // "meno di 50 Km", and 250 gives "oltre 200 Km". An empty list leaves the
                    // label unchanged.
                    for (int i = 0; i < Session.Range.DatiOggiKm.Count; i++)
                    {
                        if (Convert.ToInt32(instant.EsimatedKM) >= Session.Range.DatiOggiKm[Session.Range.DatiOggiKm.Count - 1])
                        {
                            EstimatedKMLbl.Text = $@"oltre {Session.Range.DatiOggiKm[Session.Range.DatiOggiKm.Count - 1]:N0} Km";
                            break;
                        }

                        if (Convert.ToInt32(instant.EsimatedKM) < Session.Range.DatiOggiKm[i])
                        {
                            if (i != 0)
                            {
                                EstimatedKMLbl.Text = $@"{Session.Range.DatiOggiKm[i - 1]:N0} - {Session.Range.DatiOggiKm[i]:N0} Km";
                            }
                            else
                            {
                                EstimatedKMLbl.Text = $@"meno di {Session.Range.DatiOggiKm[i]:N0} Km";
                            }
                            break;
                        }
                    }
                }
                else
                {
                    EstimatedKMLbl.Text = "Dati non disponibili";
                }

                // DrivingTime is read as seconds. Whole hours are truncated, and days are folded
                // back in, so 9000 seconds gives 2 hours.
                TimeSpan t = new TimeSpan(0, 0, instant.DrivingTime);
                int hours = t.Hours + (t.Days * 24);
                // Any positive driving time passes this check, even under one hour. That time is
                // then bucketed as 0 hours, using the same range logic as the kilometres.
                if (t.TotalMinutes > 0)
                {
                    for (int i = 0; i < Session.Range.DatiOggiOre.Count; i++)
                    {
                        if (hours >= Session.Range.DatiOggiOre[Session.Range.DatiOggiOre.Count - 1])
                        {
                            TempoLbl.Text = $@"oltre {Session.Range.DatiOggiOre[Session.Range.DatiOggiOre.Count - 1]:N0} ore";
                            break;
                        }
                        else if (hours < Session.Range.DatiOggiOre[i])
                        {
                            if (i != 0)
                            {
                                TempoLbl.Text = $@"{Session.Range.DatiOggiOre[i - 1]:N0} - {Session.Range.DatiOggiOre[i]:N0} ore";
                            }
                            else
                            {
                                TempoLbl.Text = $@"meno di {Session.Range.DatiOggiOre[i]:N0} ore";
                            }
                            break;
                        }
                    }
                }
                else
                {
                    TempoLbl.Text = "Dati non disponibili";
                }
            }
            else
            {

                EstimatedKMLbl.Text = "Dati non disponibili";
                TempoLbl.Text = "Dati non disponibili";
            }

        }

        void TapGestureRecognizer_Tapped(System.Object sender, System.EventArgs e)
        {
            // Opens the redirect address of the banner currently shown by BannerManager.
            Device.OpenUri(new Uri(BannerManager.Instance.Banners[BannerManager.Instance.CurrentPosition].RedirectToUrL));
        }

        private async void OnShowInfo(object sender, EventArgs e)
        {
            // The popup explains that the figures are sampled for statistics only and that the
            // position is never stored.
            await Navigation.PushPopupAsync(new InformationPopup("Informazioni", "Km e tempo di guida rilevati sono campionati ai soli fini statistici, pertanto possono discostarsi dai dati reali." + Environment.NewLine + Environment.NewLine + "Ti ricordiamo inoltre che JALDAVEX non memorizzerà mai la tua posizione!", false), true);
        }
    }
}
