/*
 * Drives the profile page's lifecycle and its reaction to profile edits. On appearing, the page
 * subscribes to the shared banner manager and refreshes the banner and statistics. It then shrinks
 * label fonts under large device font scales and fills warnings, nickname, vehicle text and image
 * from the session before awaiting the waiting-connections load. On disappearing, it removes the
 * same banner handler, so each appearance adds exactly one subscription.
 */
using System;
using JaldaVex.Services;
using JaldaVex.Views.popup;
using JaldaVex.Models;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System.Net.Http;
using System.Net.Http.Headers;
using Newtonsoft.Json;
using Plugin.Settings;

using Plugin.FacebookClient;
using JaldaVex.CustomRenderer;

namespace JaldaVex.Views
{
    public partial class ProfilePage : ContentPage
    {
        /// <summary>
        /// The profile counts as incomplete when BirthDate is null or YearPatentRelease is 0; with
        /// no connected user, the first test is null == null, so both warnings show.
        /// </summary>
        private void OnProfileModified(ModifyProfilePopup sender)
        {
            if (Session.ConnectedUser?.BirthDate == null || Session.ConnectedUser?.YearPatentRelease == 0)
            {
                IncompliteProfile.IsVisible = true;
                IncompliteProfileFB.IsVisible = true;
            }
            else
            {
                IncompliteProfile.IsVisible = false;
                IncompliteProfileFB.IsVisible = false;
            }
        }
        protected async override void OnAppearing()
        {
            base.OnAppearing();
            BannerManager.Instance.OnBannerChanged += Banner_OnBannerChanged;
            updateBanner(0);
            updateStatistic();         
            // Rounded to one decimal, so a scale of 1.14 becomes 1.1 and keeps the sizes, while
            // 1.16 becomes 1.2 and switches to smaller named sizes.
            double fontsize = Math.Round(DependencyService.Get<IGetFontSize>().IGetFontSize(),1);
            if (fontsize > 1.1)
            {
                lblModifyProfile.FontSize = Device.GetNamedSize(NamedSize.Micro, typeof(Label));
                LogOutLbl.FontSize = Device.GetNamedSize(NamedSize.Micro, typeof(Label));
                lbPasswordChange.FontSize = Device.GetNamedSize(NamedSize.Micro, typeof(Label));
                SettingLbl.FontSize = Device.GetNamedSize(NamedSize.Micro, typeof(Label));

                lblModifyProfileFB.FontSize = Device.GetNamedSize(NamedSize.Micro, typeof(Label));
                LogOutLblFB.FontSize = Device.GetNamedSize(NamedSize.Micro, typeof(Label));
                SettingLblFB.FontSize = Device.GetNamedSize(NamedSize.Micro, typeof(Label));

                SearchNameBtn.FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label));
            }
          
            // This only turns the warnings on; hiding them happens in OnProfileModified.
            if (Session.ConnectedUser?.BirthDate == null || Session.ConnectedUser?.YearPatentRelease == 0)
            {
                IncompliteProfile.IsVisible = true;
                IncompliteProfileFB.IsVisible = true;
            }
            if (CrossFacebookClient.Current != null && CrossFacebookClient.Current.IsLoggedIn)
            {
                // The nickname is shown only for Facebook sessions, and only when it differs from
                // the user's Code.
                if (Session.ConnectedUser != null && Session.ConnectedUser.Nickname != null && !Session.ConnectedUser.Nickname.Equals(Session.ConnectedUser.Code))
                {
                    NicknameLabel.IsVisible = true;
                    NicknameLabel.Text = Session.ConnectedUser.Nickname;
                }
            }

            // With no current car, each null-conditional part yields an empty string, so the label
            // reads " / ".
            MarcaeModello.Text = $"{Session.CurrentUserCar?.Vehicle?.VehicleBrand?.Name} / {Session.CurrentUserCar?.Vehicle?.VehicleModel?.Name}";

            // ImgUri wins over ImgUriForceNoCache; if both are empty, the image source is left
            // unchanged.
            if (Session.ConnectedUser != null && !string.IsNullOrEmpty(Session.ConnectedUser.ImgUri))
            {
                ProfileImage.Source = Session.ConnectedUser.ImgUri;
            }
            else if (Session.ConnectedUser != null && !string.IsNullOrEmpty(Session.ConnectedUser.ImgUriForceNoCache))
            {
                ProfileImage.Source = Session.ConnectedUser.ImgUriForceNoCache;
            }

            await OnLoadWaintingConnectionsUsers();
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            // Pairs with the += in OnAppearing, so the singleton neither keeps this page alive nor
            // fires the handler twice after the page reappears.
            BannerManager.Instance.OnBannerChanged -= Banner_OnBannerChanged;
        }
    }
}
