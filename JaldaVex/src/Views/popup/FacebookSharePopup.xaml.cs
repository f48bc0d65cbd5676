/*
 * Shows a popup that previews an image and posts it, with the typed message, to Facebook as a
 * photo share. The constructor keeps the bytes and previews them, or an embedded logo when they
 * are null. Confirming makes sure the publish permission is held, shares, and closes the popup
 * only on a completed share. Otherwise it re-enables the controls, and any exception is logged.
 * Cancel just closes the popup.
 */
using System;
using System.Linq;

using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Plugin.FacebookClient;
using Plugin.FacebookClient.Abstractions;
using JaldaVex.Services;
using Rg.Plugins.Popup.Extensions;

namespace JaldaVex.Views.popup
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class FacebookSharePopup : PopupPage
	{
        /// <summary>
        /// Raw bytes sent on confirm; when null the preview shows the logo, but null is still what
        /// gets shared.
        /// </summary>
        private byte[] image;

        public FacebookSharePopup (byte[] image, string hashtag)
		{
			
			InitializeComponent ();		
            this.image = image;

            if (image == null)
            {
                SharePhoto.Source = ImageSource.FromResource("JaldaVex.Images.Logo.png");
            }
            else
            {
                SharePhoto.Source = null;
                // The factory builds a new MemoryStream each time the control asks, so the bytes
                // can be read more than once.
                SharePhoto.Source = ImageSource.FromStream(() => new System.IO.MemoryStream(image));
            }
		}

        async void ConfirmPostClicked(object sender, EventArgs e)
        {

            try
            {
                // Spinner on and both buttons off so a second tap cannot start a parallel share
                // while awaiting.
                indicator.IsRunning = true;
                btConfirm.IsEnabled = false;
                btCancel.IsEnabled = false;

                // Without publish_actions the session is dropped and a new login asks only for
                // that permission, with the Publish type.
                if (!CrossFacebookClient.Current.ActivePermissions.OfType<string>().ToList().Contains("publish_actions"))
                {
                    CrossFacebookClient.Current.Logout();
                    await CrossFacebookClient.Current.LoginAsync(new string[] { "publish_actions" }, FacebookPermissionType.Publish);
                }

                if (CrossFacebookClient.Current != null && CrossFacebookClient.Current.IsLoggedIn)
                {
                    // A null message becomes an empty caption.
                    var photo = new FacebookSharePhoto(facebookMessage.Text ?? "", image);
                    var photos = new FacebookSharePhoto[] { photo };

                    var photoContent = new FacebookSharePhotoContent(photos);
                    photoContent.Photos = photos;

                    var ret = await CrossFacebookClient.Current.ShareAsync(photoContent);

                    // Any status other than Completed falls through to re-enable the buttons so
                    // the user can retry.
                    if (ret.Status == FacebookActionStatus.Completed)
                    {
                        indicator.IsRunning = false;
                        await Navigation.PopPopupAsync();
                        return;
                    }
                }

                btConfirm.IsEnabled = true;
                btCancel.IsEnabled = true;
                indicator.IsRunning = false;
            }
            catch (Exception ex)
            {
                btConfirm.IsEnabled = true;
                btCancel.IsEnabled = true;
                indicator.IsRunning = false;
                // Errors are caught here because this is an async void handler and its caller
                // cannot await it.
                Logger.INSTANCE.Log("Condivisione facebook fallita", ex, "JaldaVex.Views.FacebookSharePopup", "ConfirmPostClicked");
            }

        }

        async void CancelPostClicked(object sender, EventArgs e)
        {
            await Navigation.PopPopupAsync();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Read again from the session each time the popup appears.
            ProfileImage.Source = Session.ConnectedUser.ImgUri;
        }
        
    }
}
