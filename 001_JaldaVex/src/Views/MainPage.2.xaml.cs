using JaldaVex.Utility;
using Plugin.FacebookClient;
using Plugin.FacebookClient.Abstractions;
using Plugin.Settings;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using JaldaVex.Views.PopupViews;
using JaldaVex.Utility.Interfaces;
using Settings = JaldaVex.Utility.Settings;
using Rg.Plugins.Popup.Services;
using static JaldaVex.Utility.GlobalVariables;
using JaldaVex.Views.DetailPages;
using JaldaVex.Views.MessageViews;

namespace JaldaVex.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MainPage : ContentPage
    {
        #region Variables

        IFacebookClient _facebookClient;
        private bool _hasUserSelectedCustomSignIn = false;

        private bool ExpandArrowCLicked = false;

        private int Count;
        private string PointsNoFormat;

        private int positionCounter = 1;

        #endregion

        public MainPage()
        {
            InitializeComponent();
            // Fixed points text shown when switching to the current week.
            PointsNoFormat = "100.00";
            positionCounter = 1;

            // Runs before the list and tip setup below.
            CheckMyPosition();

            // Clearing the source first forces the ListView to rebind even when
            // App.LeaderboardList is the same instance as before.
            PositionListView.ItemsSource = null;
            PositionListView.ItemsSource = App.LeaderboardList;
            
            imageThumbs.Source = ImageSource.FromResource("JaldaVex.data_statistics.png");

            // CanAdvise 0 hides the tip panel; the Energie ranges below can still hide it when
            // CanAdvise is non-zero.
            if(App.CanAdvise == 0)
            {
                WeeklySummaryLbl.IsVisible = false;
                LayoutSuggestion.IsVisible = false;
            }
            else
            {
                WeeklySummaryLbl.IsVisible = true;
                LayoutSuggestion.IsVisible = true;
            }

            // Only these ranges pick a tip: above 0 and below 29, 151 to 449, and 450 or more.
            // Zero, negatives and 29 to 150 fall through to the else and hide the tip panel, even
            // when CanAdvise showed it above.
            if (GlobalVariables.Energie < 29 && GlobalVariables.Energie > 0)
            {
                lbWeeklySuggestion.Text = "Spegni climatizzatore ed eventuali luci superflue che stai utilizzando mentre sei fermo poiché addebitano consumi in modo passivo, lo stesso vale per eventuali dispositivi elettronici attaccati alla corrente (es. caricabatterie).";
                lbWeeklyFuel.Text = "Hai consumato un litro di benzina per ogni lampadina da 20Watt rimasta accesa per un'ora mentre eri fermo!";
            }

            else if (GlobalVariables.Energie > 150 && GlobalVariables.Energie <= 449)
            {
                lbWeeklySuggestion.Text = "Se stai utilizzando mezzi elettrificati (Ibrido o EV), ricordati di sfruttare l'energia fornita dalla rete alle soste presso semafori, pedaggi, aree di parcamento, ecc.Inoltre, sempre rimanendo con la trazione elettrica, quando sopraggiungi verso il fermo lascia libero il piede dal pedale dell'acceleratore cosi' da rigenerare energia elettrica ed immagazzinarla nella batteria per usarla successivamente.";
                lbWeeklyFuel.Text = " Con la stessa quantità di benzina, avresti potuto mantenere accesa una lampadina da 20W per 4/15 minuti con la luce sempre al massimo!";
            }

            else if (GlobalVariables.Energie >= 450)
            {
                lbWeeklySuggestion.Text = "Quando stai guidando con calma puoi accendere la funzione AC per raccogliere energia elettrica. Se hai necessita' di dover recuperare autonomia elettrica e stai viaggiando su tratte extraurbane o autostradali puoi usare la funzione HDC (Hold Discharge Charge) per caricare la tua batteria e portare con te l'energia raccolta.";
                lbWeeklyFuel.Text = "Con la tua quantita` di benzina avresti potuto mantenere accesa una lampadina da 20W per 15-30 minuti con la luce al massimo!";
            }
            else
            {
                LayoutSuggestion.IsVisible = false;
            }

            // CanPlay 2 and 1 both disable the challenge button and report "ERRORE" to the vehicle
            // service; any other value enables it. The service call is wrapped so a failure there
            // cannot stop the page from being built.
            if (App.CanPlay == 2)
            {
                ShowNotification("Iscriviti al testo di prova delle guide per avere la possibilita di giocare!", "", "");
                // The alert is queued on the main thread because DisplayAlert cannot run inside
                // the constructor before the page is shown; detailBtn is set again once the alert
                // is dismissed.
                Device.BeginInvokeOnMainThread(async () =>
                {
                    await DisplayAlert("Attenzione", "Iscriviti al testo di prova delle guide per avere la possibilita di giocare!", "Ok");
                    detailBtn.IsVisible = true;
                });
                detailBtn.IsVisible = true;
                try
                {
                    VehicleServices.VehicleServicesCall("", "false", "false", "ERRORE", "false");
                }
                catch
                {

                }


                btnSocialChallange.Text = "Non puoi giocare";
                btnSocialChallange.IsEnabled = false;
            }
            else if (App.CanPlay == 1)
            {
                ShowNotification("La prova delle guide si è conclusa quest’anno.", "", "");

                detailBtn.IsVisible = false;
                try
                {
                    VehicleServices.VehicleServicesCall("", "false", "false", "ERRORE", "false");
                }
                catch
                {

                }

                btnSocialChallange.Text = "Non puoi giocare";
                btnSocialChallange.IsEnabled = false;

                // CanPlay 1 hides the details button, while 2 and the default show it.
                Device.BeginInvokeOnMainThread(async () =>
                {
                    await DisplayAlert("Attenzione", "La prova delle guide si è conclusa quest’anno.!", "Ok");
                });
            }
            else
            {
                detailBtn.IsVisible = true;
                btnSocialChallange.Text = "Inizia a giocare!";
                btnSocialChallange.IsEnabled = true;
            }

            // These checks run after the CanPlay block and overwrite its button text and enabled
            // state for the listed IMEI values, so they must stay after it to take effect.
            if (CrossSettings.Current.GetValueOrDefault("IMEI", "") == "000000000000001"
                || CrossSettings.Current.GetValueOrDefault("IMEI", "") == "000000000000002"
                || CrossSettings.Current.GetValueOrDefault("IMEI", "") == "000000000000003"
                || CrossSettings.Current.GetValueOrDefault("IMEI", "") == "000000000000004"
                || CrossSettings.Current.GetValueOrDefault("IMEI", "") == "000000000000005")
            {
                btnSocialChallange.Text = "Inizia a giocare!";
                btnSocialChallange.IsEnabled = true;
            }

            // Evaluated last, so for this value the button ends disabled whatever CanPlay said.
            if (CrossSettings.Current.GetValueOrDefault("IMEI", "") == "000000000000006")
            {
                btnSocialChallange.Text = "Non puoi giocare!";
                btnSocialChallange.IsEnabled = false;
            }
        }
           
        #region Events

        protected override bool OnBackButtonPressed()
        {
            // Returning true consumes the hardware back button, so Back never pops or leaves this
            // page; navigation away only happens through the page's own controls.
            return true;
        }

        /// <summary>
        /// positionCounter is 1 while last week is shown and 2 for the current week. Forward only
        /// acts from 1, so repeated taps once on the current week do nothing.
        /// </summary>
        public void OnNextPositionTapped(System.Object sender, System.EventArgs e)
        {
            switch(positionCounter)
            {
                case 1:
                    {

                        try
                        {
                            VehicleServices.VehicleServicesCall("", "false", "false", "CLF_SETTIMANALE", "false");
                        }
                        catch(Exception er)
                        {
                            Debug.WriteLine(er);
                        }

                        positionCounter = 2;
                        labelWeeks.Text = "Settimana in corso";
                        // The current-week view shows the fixed PointsNoFormat text, not
                        // GlobalVariables.Points; the position label is left as it was.
                        labelPoints.Text = string.Format("{0} pt", PointsNoFormat);
                        imageLeftArrowPosition.IsVisible = true;
                        imageRightArrowPosition.IsVisible = false;
                        // This removal is undone by the Add in OnPrevPositionTapped, and
                        // positionCounter allows each step only once per switch, so a change to
                        // one side needs the same change to the other.
                        gridPositions.ColumnDefinitions.RemoveAt(2);
                        try
                        {
                            GetWeeklyPositionChart.GetWeeklyPositionChartData(Payloads.Payload.currentWeek);
                        }
                        catch (Exception er)
                        {
                            Debug.WriteLine(er);
                        }
                        break;
                    }
                default:
                    break;
            }
        }

        /// <summary>
        /// Back only acts from state 2, restoring last week's position, points and date range from
        /// GlobalVariables and the payload.
        /// </summary>
        public void OnPrevPositionTapped(System.Object sender, System.EventArgs e)
        {
            switch(positionCounter)
            {
                case 2:
                    {
                        try
                        {
                            VehicleServices.VehicleServicesCall("", "false", "false", "CLF_ULTIMA_SETTIMANA", "false");
                        }
                        catch (Exception er)
                        {
                            Debug.WriteLine(er);
                        }
                        positionCounter = 1;
                        imageLeftArrowPosition.IsVisible = false;
                        imageRightArrowPosition.IsVisible = true;
                        labelPosition.Text = GlobalVariables.Position;
                        labelPoints.Text = string.Format("{0} pt", GlobalVariables.Points);
                        labelWeeks.Text = string.Format("{0} / {1} ", Payloads.Payload.firstDateOfWeek, Payloads.Payload.lastDateOfWeek);
                        gridPositions.ColumnDefinitions.Add(new ColumnDefinition());
                        try
                        {
                            GetWeeklyPositionChart.GetWeeklyPositionChartData(Payloads.Payload.previewsWeek);
                        }
                        catch (Exception er)
                        {
                            Debug.WriteLine(er);
                        }
                        break;
                    }
                default:
                    break;
            }
        }

        /// <summary>
        /// Requests the position for "7" and then loads the previous-week chart on the main thread.
        /// </summary>
        private void OnLastWeekClicked(System.Object sender, System.EventArgs e)
       {
            WeeklyPosition.WeeklyPositionCall("7");
        
            Device.BeginInvokeOnMainThread(() =>
            {
                GetWeeklyPositionChart.GetWeeklyPositionChartData(Payloads.Payload.previewsWeek);
            });
        }

        /// <summary>
        /// The banner tap logs a "Guidi" event, then calls CarsAreClose when CanAdvise is 0 and
        /// CarsAreFar otherwise.
        /// </summary>
        private void TapGestureRecognizer_Tapped(object sender, EventArgs e)
        {
            VehicleServices.VehicleServicesCall("GUIDI", "false", "false", "Guidi", "false");
            if (App.CanAdvise == 0)
            {
                App.NativeMethods.CarsAreClose();
            }
            else
            {
                App.NativeMethods.CarsAreFar();
            }
        }

        /// <summary>
        /// The same button opens JackpotView or SocialView depending on rechargeBtnClicked. The
        /// tracking call has its own try so a failure there still lets navigation run; navigation
        /// errors are only logged.
        /// </summary>
        public async void OnSocialClicked(object sender, EventArgs e)
        {
            if (rechargeBtnClicked)
            {
                try
                {
                    try
                    {
                        VehicleServices.VehicleServicesCall("STECCA_JACKPOT", "false", "false", "JackpotScreen", "false");
                    }
                    catch (Exception er)
                    {
                        Debug.WriteLine(er);
                    }

                    await Navigation.PushAsync(new JackpotView());
                }
                catch (Exception er)
                {
                    Debug.WriteLine(er);
                }
            }
            else
            {
                try
                {
                    try
                    {
                        VehicleServices.VehicleServicesCall("STECCA_SOCIAL", "false", "false", "SocialScreen", "false");
                    }
                    catch (Exception er)
                    {
                        Debug.WriteLine(er);
                    }

                    await Navigation.PushAsync(new SocialView());
                }
                catch (Exception er)
                {
                    Debug.WriteLine(er);
                }
            }
        }
        #endregion
    }
}
