/*
 * Lets the user make one vehicle their default by asking the server, then brings the session into
 * line with the answer. The confirm handler checks connectivity, disables the buttons and sends
 * the request. On success it clears the default flag on every other vehicle in the session, makes
 * this vehicle current, and recomputes both statistics sets. It then broadcasts a vehicle-changed
 * message and pushes a confirmation popup. On a rejected request or an exception the controls are
 * restored.
 */
using JaldaVex.Models;
using JaldaVex.Services;
using Plugin.Connectivity;
using Rg.Plugins.Popup.Extensions;
using Rg.Plugins.Popup.Pages;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace JaldaVex.Views.popup
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SetCurrentVehiclePopup : PopupPage
    {

        /// <summary>
        /// Vehicle this popup acts on; its Id is the only parameter sent to the server, and on
        /// success it becomes the session's current car.
        /// </summary>
        VehicleUserClient vuc;

        public SetCurrentVehiclePopup(VehicleUserClient vuc)
        {
            InitializeComponent();
            this.vuc = vuc;

            ConfirmBtn.Clicked += async (sender, e) =>
            {
                // Hides any message left from a previous attempt before this one starts.
                AlertLbl.IsVisible = false;

                // The offline check runs only where the connectivity plugin is supported;
                // elsewhere the request is sent regardless.
                if (CrossConnectivity.IsSupported && !CrossConnectivity.Current.IsConnected)
                {            
                    AlertLbl.Text = "Connessione internet assente";
                    AlertLbl.IsVisible = true;
                    return;
                }

                try
                {
                    // The buttons stay disabled for the rest of the request so it cannot be sent
                    // twice. They are re-enabled when the request fails.
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        ConfirmBtn.IsEnabled = false;
                        DeleteBtn.IsEnabled = false;
                        indicator.IsRunning = true;
                    });

                    var ParamDefault = new ParamsSigleIdClient() { Id = vuc.Id };
                    var resultUpsert = await ServiceClient.SendData(Session.AUTH_TOKEN, "SetVechicleUserIsDefault", ParamDefault);
                    if (resultUpsert.Status)
                    {
                        // Every other vehicle in the session loses its default flag once the server
                        // has accepted the change.
                        foreach (var car in Session.VehicleUserList)
                        {
                            // Matching is by Id, so any session entry sharing vuc's Id keeps its
                            // flag even if it is a different object.
                            if (car.Id != vuc.Id)
                                car.IsDefault = false;
                        }
                        vuc.IsDefault = true;
                        Session.CurrentUserCar = vuc;
                        // Both statistics singletons are cleared and re-evaluated after the
                        // session switch and before the change is broadcast.
                        StatisticsCustom.Instance.Clear();
                        StatisticsLastWeek.Instance.Clear();
                        await StatisticsCustom.Instance.Evaluate();
                        await StatisticsLastWeek.Instance.Evaluate();
                        
                        MessagingCenter.Send<object>(this, "MESSAGING_CENTER_VEHICLE_CHANGED");
                        var message = @"JALDAVEX inizierà a profilare il tuo stile di guida per questo veicolo";
                        await Navigation.PushPopupAsync(new ConfirmUtilizationCarPopup(message));
                    }
                    else
                    {
                        // Restores the controls so the user can retry, showing the server's
                        // message or a generic one when it sends none.
                        indicator.IsRunning = false;
                        ConfirmBtn.IsEnabled = true;
                        DeleteBtn.IsEnabled = true;
                        AlertLbl.Text = resultUpsert.MessageForUser ?? "Errore imprevisto";
                        AlertLbl.IsVisible = true;
                    }
                }
                catch (Exception ex)
                {
                    // An exception restores the controls but leaves the alert label hidden; the
                    // error goes only to the logger.
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        indicator.IsRunning = false;
                        ConfirmBtn.IsEnabled = true;
                        DeleteBtn.IsEnabled = true;                        
                    });

                    Logger.INSTANCE.Log("Errore nel cambio del veicolo di default", ex,
                        "JaldaVex.Views.popup.SetCurrentVehiclePopup",
                        "ConfirmBtn.Clicked");
                }
            };
        }

        /// <summary>
        /// Closes this popup without changing the default vehicle.
        /// </summary>
        async void OnBackBtnClicked(object sender, EventArgs e)
        {
            await Navigation.PopPopupAsync();
        }
    }
}
