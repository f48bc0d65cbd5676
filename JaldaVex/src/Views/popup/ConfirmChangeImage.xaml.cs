/*
 * Confirmation popup that takes a camera photo and uploads it as either the connected user's image
 * or the current vehicle's image, then reports the result in a follow-up popup. The constructor
 * shows the message and fixes the upload target. The confirm handler locks both buttons, checks
 * device capabilities and, on Android, camera and storage permissions. It then captures the photo,
 * builds upload parameters from the session and sends them through the service client. The finally
 * block restores the buttons and hides the indicator on every path, including early returns.
 */
using System;
using System.Collections.Generic;

using Rg.Plugins.Popup.Extensions;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using JaldaVex.Services;

namespace JaldaVex.Views.popup
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class ConfirmChangeImage
	{
		/// <summary>
		/// Set from the constructor: every confirm on this popup uploads to the same target.
		/// </summary>
		bool isUserImg;
		/// <summary>
		/// Holds the text for the result popup; it is overwritten on each upload attempt.
		/// </summary>
		string text;
		public ConfirmChangeImage (string message, ImageSource img, bool isUserImg)
		{
			InitializeComponent ();

			this.messageLbl.Text = message;
		    this.isUserImg = isUserImg;
        }

		/// <summary>
		/// Closes only this popup; no upload is started.
		/// </summary>
		private async void OnBackBtnClicked(object sender, EventArgs e)
		{
			await this.Navigation.PopPopupAsync();
		}

		private async void OnConfirmBtnClicked(object sender, EventArgs e)
		{
			try
            {
                // Disabling both buttons stops a second tap from starting a parallel capture and
                // upload while one is in progress.
                ConfirmBtn.IsEnabled = false;
                DeleteBtn.IsEnabled = false;

                // If any capability is missing, nothing is shown; the handler just falls through
                // to the finally block.
                if (Plugin.Media.CrossMedia.Current.IsCameraAvailable &&
                    Plugin.Media.CrossMedia.Current.IsTakePhotoSupported &&
                    Plugin.Media.CrossMedia.Current.IsPickPhotoSupported)
                {
                    // Permissions are only checked here, never requested, and only on Android;
                    // other platforms go straight to capture.
                    if(Device.RuntimePlatform == Device.Android)
                    {
                        var statusCamera = await Plugin.Permissions.CrossPermissions.Current.CheckPermissionStatusAsync(Plugin.Permissions.Abstractions.Permission.Camera);
                        if(statusCamera != Plugin.Permissions.Abstractions.PermissionStatus.Granted)
                        {
                            var permissionPopup = new NoPermission(true, "Accesso alla fotocamera negato", "JALDAVEX necessita l'accesso alla tua fotocamera: verifica di aver concesso i permessi");
                            await this.Navigation.PushPopupAsync(permissionPopup);
                            return;
                        }
                        // Storage is checked only after camera access is granted, so at most one
                        // permission popup appears.
                        var statusStorage = await Plugin.Permissions.CrossPermissions.Current.CheckPermissionStatusAsync(Plugin.Permissions.Abstractions.Permission.Storage);
                        if (statusStorage != Plugin.Permissions.Abstractions.PermissionStatus.Granted)
                        {
                            var permissionPopup = new NoPermission(true, "Accesso alla memoria negato", "JALDAVEX necessita l'accesso al memoria del dispositivo: verifica di aver concesso i permessi");
                            await this.Navigation.PushPopupAsync(permissionPopup);
                            return;
                        }
                    }
                    indicator.IsVisible = true;
                    indicator.IsRunning = true;
                    // The file name joins the nickname, the vehicle model name and the current
                    // ticks, so successive shots get distinct names. It reads the current vehicle
                    // even when the target is the user.
                    var photo = await Plugin.Media.CrossMedia.Current.TakePhotoAsync(new Plugin.Media.Abstractions.StoreCameraMediaOptions()
                    {
                        Directory = "JaldaVex",
                        PhotoSize = Plugin.Media.Abstractions.PhotoSize.Medium,
                        Name = string.Format("{0}_{1}_{2}.jpg", Session.ConnectedUser.Nickname, Session.CurrentUserCar.Vehicle.VehicleModel.Name, DateTime.Now.Ticks),
                        CompressionQuality = 60
                    });
                    // A null result means no photo was taken, and the handler ends without a
                    // message.
                    if (photo != null)
                    {
                        bool user = false;
                        byte[] image = Helpers.ImageHelper.StreamToArray(photo.GetStream());
                        Dictionary<string, string> parameters = new Dictionary<string, string>();
                        // TypeItem and IdItem select the record that receives the image: the user
                        // id for user images, otherwise the current vehicle id.
                        if (isUserImg)
                        {
                            parameters.Add("TypeItem", "User");
                            parameters.Add("IdItem", Session.ConnectedUser.Id.ToString());
                            user = true;
                        }
                        else
                        {
                            parameters.Add("TypeItem", "VehicleUser");
                            parameters.Add("IdItem", Session.CurrentUserCar.Id.ToString());
                        }
                        var result = await ServiceClient.SendImage(JaldaVex.Services.Session.AUTH_TOKEN, image, "UploadFileImage", parameters);
                        if (result.Status == true)
                        {
                            if (user)
                            {
                                // Only user uploads store the returned object as the new image
                                // URI; vehicle uploads rely on the broadcast below.
                                if (result.Object != null)
                                    Session.ConnectedUser.ImgUri = result.Object.ToString();
                            }
                            user = false;
                            // The change message is broadcast for both targets.
                            MessagingCenter.Send<object>(this, "MESSAGING_CENTER_VEHICLE_CHANGED");
                            text = "Foto caricata!";
                            await this.Navigation.PushPopupAsync(new ConfirmMessagePopup(text));
                        }
                        else
                        {
                            // The server's own message is preferred, with generic text as the
                            // fallback.
                            if (result.MessageForUser != null)
                                text = result.MessageForUser;
                            else
                                text = "Errore durante il caricamento, riprova.";
                            await this.Navigation.PushPopupAsync(new ConfirmMessagePopup(text));
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Exceptions are only logged; no popup tells the user that the upload failed.
                Logger.INSTANCE.Log("Errore Invio Foto", ex, "JaldaVex.Views.DatiAuto", "OnSendImageVehicleClicked");
            }
            finally
            {
                // Runs after early returns too, so the buttons are always re-enabled.
                indicator.IsRunning = false;
                indicator.IsVisible = false;
                ConfirmBtn.IsEnabled = true;
                DeleteBtn.IsEnabled = true;
            }
        }
    }
}
