/*
 * Previews one vehicle photo and lets the user close it or delete that photo on the server. The
 * constructor's image string is both shown and kept, so the delete request names the same file. A
 * successful deletion broadcasts a vehicle-changed message, and each reply ends in a
 * ConfirmMessagePopup.
 */
using JaldaVex.Services;
using Plugin.Media;
using Rg.Plugins.Popup.Extensions;
using Rg.Plugins.Popup.Pages;
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Xamarin.Forms.Xaml;

namespace JaldaVex.Views.popup
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ImagePopup : PopupPage
    {
        /// <summary>
        /// Same string shown in imgPreview; sent later as the "Uri" of the file to delete.
        /// </summary>
        string imgCar;
        public ImagePopup(string img)
        {
            InitializeComponent();
            imgPreview.Source = img;
            imgCar = img;
        }
        private async void OnBackPressed(object o, EventArgs e)
        {
            //Remove current modal.
            await Navigation.PopPopupAsync(true);
        }

        private async void OnDeleteClicked(object o, EventArgs e) {
            try
            {
                indicator.IsVisible = true;
                indicator.IsRunning = true;
                Dictionary<string, string> parmeters = new Dictionary<string, string>();
                parmeters.Add("TypeItem", "VehicleUser");
                parmeters.Add("IdItem", Session.CurrentUserCar.Id.ToString());
                parmeters.Add("Uri", imgCar);
                // The photo is identified by item type, the session car's id and the image string;
                // result.Status decides success.
                WSResult result = await ServiceClient.SendData(Session.AUTH_TOKEN, "DeleteFileImage", parmeters);

                if (result.Status)
                {
                    // Lets subscribers refresh vehicle data; the confirmation popup then opens on
                    // top of this one.
                    MessagingCenter.Send<object>(this, "MESSAGING_CENTER_VEHICLE_CHANGED");
                    string message = "Foto eliminata!";
                    await Navigation.PushPopupAsync(new ConfirmMessagePopup(message), true);
                }
                else
                {
                    // Server text is preferred; the generic retry message appears only when none
                    // came back.
                    if (result.MessageForUser != null)
                    {
                        await Navigation.PushPopupAsync(new ConfirmMessagePopup(result.MessageForUser), true);

                    }
                    else
                    {
                        await Navigation.PushPopupAsync(new ConfirmMessagePopup("Errore imprevisto, riprova più tardi!"), true);
                    }
                }

            }
            catch (Exception ex)
            {
                // Exceptions are only logged, so the user sees no popup then.
                Logger.INSTANCE.Log("Errore elimina foto", ex, "JaldaVex.Views.popup.ImagePopup", "OnDeleteClicked");
            }
            finally
            {
                // Runs on every path, so the spinner always stops.
                indicator.IsRunning = false;
                indicator.IsVisible = false;
            }

        }
    }
}
