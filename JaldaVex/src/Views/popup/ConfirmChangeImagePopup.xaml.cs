/*
 * Lets the user replace either their own profile picture or the current vehicle's picture with a
 * new photo, taken with the camera or picked from the gallery. Both click handlers follow the same
 * path: lock both image buttons, ask for camera and storage permissions on Android, get the photo,
 * read it into a byte array and post it through ServiceClient.SendImage to the "UploadFileImage"
 * endpoint. The isUserImg flag set by the constructor decides which item the upload targets. The
 * result is shown in a ConfirmMessagePopup pushed on top of this popup, which stays open.
 */
using JaldaVex.Services;
using JaldaVex.Helpers;
using Plugin.Media;
using Plugin.Media.Abstractions;
using Plugin.Permissions;
using Plugin.Permissions.Abstractions;
using Rg.Plugins.Popup.Extensions;
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace JaldaVex.Views.popup
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ConfirmChangeImagePopup : Rg.Plugins.Popup.Pages.PopupPage
    {
        /// <summary>
        /// Fixed at construction: true uploads to the connected user, false to
        /// Session.CurrentUserCar.
        /// </summary>
        bool isUserImg;
        /// <summary>
        /// Message for the confirmation popup, overwritten by whichever handler finishes an upload.
        /// </summary>
        string text;

        /// <summary>
        /// The message becomes the popup title.
        /// </summary>
        public ConfirmChangeImagePopup(string message, ImageSource img, bool isUserImg)
        {
            InitializeComponent();
            TitleLbl.Text = message;
            this.isUserImg = isUserImg;
        }


        /// <summary>
        /// Closes this popup only; no upload state has to be undone because nothing is saved until
        /// a handler finishes.
        /// </summary>
        private async void OnBackPressed(object sender, EventArgs e)
        {
            await Navigation.PopPopupAsync();
        }

        /// <summary>
        /// Shoots a photo and uploads it; on any outcome the finally block hides the loader and
        /// unlocks both buttons.
        /// </summary>
        private async void OnTakePhotoClicked(object sender, EventArgs e)
        {
            try
            {
                // Both buttons are locked so a second tap on either cannot start a parallel
                // capture or upload while this one is awaited.
                GalleryImg.IsEnabled = false; CameraImg.IsEnabled = false;
                // All three capabilities must be reported, otherwise the handler does nothing and
                // only the finally block runs.
                if (CrossMedia.Current.IsCameraAvailable && CrossMedia.Current.IsTakePhotoSupported && CrossMedia.Current.IsPickPhotoSupported)
                {
                    // Permissions are checked only on Android; other platforms go straight to the
                    // camera.
                    if (Device.RuntimePlatform == Device.Android)
                    {
                        var statusCamera = await CrossPermissions.Current.CheckPermissionStatusAsync(Permission.Camera);
                        if (statusCamera != PermissionStatus.Granted)
                        {
                            if (Device.RuntimePlatform == Device.Android)
                            {
                                var resultCamera = await CrossPermissions.Current.RequestPermissionsAsync(Permission.Camera);
                                // If the request result has no Granted entry for Camera the
                                // handler returns, and the finally block still unlocks the
                                // buttons.
                                if (resultCamera.Count(x => x.Key == Permission.Camera && x.Value == PermissionStatus.Granted) == 0) return;
                            }
                        }
                        // Storage is checked after Camera, so a refused camera permission means
                        // storage is never asked for.
                        var statusStorage = await CrossPermissions.Current.CheckPermissionStatusAsync(Permission.Storage);
                        if (statusStorage != PermissionStatus.Granted)
                        {
                            if (Device.RuntimePlatform == Device.Android)
                            {
                                var resultStorage = await CrossPermissions.Current.RequestPermissionsAsync(Permission.Storage);
                                if (resultStorage.Count(x => x.Key == Permission.Storage && x.Value == PermissionStatus.Granted) == 0) return;
                            }
                        }
                    }

                    // The loader starts only after permissions are settled, so it is not shown
                    // behind the system permission dialogs.
                    indicator.IsVisible = true; //Attivo loader
                    indicator.IsRunning = true;
                    // The file name joins nickname, vehicle model name and the current tick count,
                    // e.g. "ann_Panda_637000000000000000.jpg"; the ticks keep repeated shots
                    // distinct. The vehicle fields are read for user photos too.
                    var photo = await CrossMedia.Current.TakePhotoAsync(new StoreCameraMediaOptions { Directory = "JaldaVex", PhotoSize = PhotoSize.Medium, Name = string.Format("{0}_{1}_{2}.jpg", Session.ConnectedUser.Nickname, Session.CurrentUserCar.Vehicle.VehicleModel.Name, DateTime.Now.Ticks), CompressionQuality = 60 });

                    // A null photo means the user closed the camera without shooting; nothing is
                    // uploaded and no message is shown.
                    if (photo != null)
                    {

                        bool user = false;
                        byte[] image = ImageHelper.StreamToArray(photo.GetStream());
                        // Form fields sent with the image: TypeItem names the kind of owner and
                        // IdItem its id.
                        Dictionary<string, string> datiPost = new Dictionary<string, string>();
                        if (isUserImg)
                        {
                            datiPost.Add("TypeItem", "User");
                            datiPost.Add("IdItem", Session.ConnectedUser.Id.ToString());
                            user = true;
                        }
                        else
                        {
                            datiPost.Add("TypeItem", "VehicleUser");
                            datiPost.Add("IdItem", Session.CurrentUserCar.Id.ToString());
                        }

                        // Sends the auth token, the bytes and the form fields to the
                        // "UploadFileImage" endpoint.
                        var result = await ServiceClient.SendImage(Session.AUTH_TOKEN, image, "UploadFileImage", datiPost);
                        if (result.Status)
                        {
                            // Only a user upload refreshes the cached image address, and only when
                            // the server returned one.
                            if (user) { if (result.Object != null) Session.ConnectedUser.ImgUri = result.Object.ToString(); }
                            user = false;

                            // Sent after every successful upload, user or vehicle, so subscribers
                            // to this message can reload.
                            MessagingCenter.Send<object>(this, "MESSAGING_CENTER_VEHICLE_CHANGED");
                            text = "Foto caricata!"; await Navigation.PushPopupAsync(new ConfirmMessagePopup(text));
                        }
                        else
                        {
                            // The server's message wins; the generic retry text is used only when
                            // it is null.
                            if (result.MessageForUser != null) text = result.MessageForUser; else text = "Errore durante il caricamento, riprova.";
                            await Navigation.PushPopupAsync(new ConfirmMessagePopup(text));
                        }
                    }
                }

            }
            catch (Exception ex)
            {
                // Exceptions are only logged; the user sees no message, and the finally block
                // still restores the buttons and loader.
                Logger.INSTANCE.Log("Errore Invio Foto", ex, "JaldaVex.Views.DatiAuto", "OnSendImageVehicleClicked");
            }
            finally { indicator.IsRunning = false; indicator.IsVisible = false; GalleryImg.IsEnabled = true; CameraImg.IsEnabled = true; }
        }
        /// <summary>
        /// Same flow as OnTakePhotoClicked, but the photo comes from the gallery.
        /// </summary>
        private async void OnPickPhotoClicked(object sender, EventArgs e)
        {
            try
            {
                GalleryImg.IsEnabled = false; CameraImg.IsEnabled = false;
                // The same three capabilities as for the camera path are required before the
                // gallery is opened.
                if (CrossMedia.Current.IsCameraAvailable && CrossMedia.Current.IsTakePhotoSupported && CrossMedia.Current.IsPickPhotoSupported)
                {
                    // Camera and storage are both requested here too, in the same order, with the
                    // same early return on refusal.
                    if (Device.RuntimePlatform == Device.Android)
                    {
                        var statusCamera = await CrossPermissions.Current.CheckPermissionStatusAsync(Permission.Camera);
                        if (statusCamera != PermissionStatus.Granted)
                        {
                            if (Device.RuntimePlatform == Device.Android)
                            {
                                var resultCamera = await CrossPermissions.Current.RequestPermissionsAsync(Permission.Camera);
                                if (resultCamera.Count(x => x.Key == Permission.Camera && x.Value == PermissionStatus.Granted) == 0) return;
                            }
                        }
                        var statusStorage = await CrossPermissions.Current.CheckPermissionStatusAsync(Permission.Storage);
                        if (statusStorage != PermissionStatus.Granted)
                        {
                            if (Device.RuntimePlatform == Device.Android)
                            {
                                var resultStorage = await CrossPermissions.Current.RequestPermissionsAsync(Permission.Storage);
                                if (resultStorage.Count(x => x.Key == Permission.Storage && x.Value == PermissionStatus.Granted) == 0) return;
                            }
                        }

                    }

                    // The loader covers both the picker and the upload that follows.
                    indicator.IsVisible = true; //Attivo loader
                    indicator.IsRunning = true;
                    // No directory or name is passed because the picked file already exists; size
                    // and quality match the camera path.
                    var photo = await CrossMedia.Current.PickPhotoAsync(new PickMediaOptions() { PhotoSize = PhotoSize.Medium, CompressionQuality = 60 });
                    // Null means the picker was cancelled; the handler falls through to the
                    // finally block.
                    if (photo != null)
                    {
                        bool user = false;
                        byte[] image = ImageHelper.StreamToArray(photo.GetStream());
                        Dictionary<string, string> datiPost = new Dictionary<string, string>();
                        if (isUserImg)
                        {
                            datiPost.Add("TypeItem", "User");
                            datiPost.Add("IdItem", Session.ConnectedUser.Id.ToString());
                            user = true;
                        }
                        else
                        {
                            datiPost.Add("TypeItem", "VehicleUser");
                            datiPost.Add("IdItem", Session.CurrentUserCar.Id.ToString());
                        }
                        // The owner fields are built exactly as in the camera path, so the server
                        // treats both sources alike.
                        var result = await ServiceClient.SendImage(Session.AUTH_TOKEN, image, "UploadFileImage", datiPost);
                        if (result.Status)
                        {
                            // The user's cached image address changes only for user uploads with a
                            // non-null result object.
                            if (user) { if (result.Object != null) Session.ConnectedUser.ImgUri = result.Object.ToString(); }
                            user = false;
                            // Broadcast on every success, then the confirmation popup is pushed.
                            MessagingCenter.Send<object>(this, "MESSAGING_CENTER_VEHICLE_CHANGED");
                            text = "Foto caricata!"; await Navigation.PushPopupAsync(new ConfirmMessagePopup(text));
                        }
                        else
                        {
                            // Falls back to the generic text when the server gives no message for
                            // the user.
                            if (result.MessageForUser != null) text = result.MessageForUser; else text = "Errore durante il caricamento, riprova.";
                            await Navigation.PushPopupAsync(new ConfirmMessagePopup(text));
                        }
                    }
                }

            }
            catch (Exception ex)
            {
                // Logged with the same labels as the camera handler, so the log entry alone does
                // not tell the two sources apart.
                Logger.INSTANCE.Log("Errore Invio Foto", ex, "JaldaVex.Views.DatiAuto", "OnSendImageVehicleClicked");
            }
            finally { indicator.IsRunning = false; indicator.IsVisible = false; GalleryImg.IsEnabled = true; CameraImg.IsEnabled = true; }
        }
    }
}
