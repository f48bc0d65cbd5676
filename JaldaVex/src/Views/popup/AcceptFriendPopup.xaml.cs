/*
 * Shows a popup that asks the user either to accept a connection request or to break an existing
 * connection, and under the question compares last-week statistics between the user and the
 * related user. The constructor sets the question text from the bool flag and wires both buttons.
 * On confirm, the related user's MeStatus picks the action: status 1 sends a CONFIRMED status
 * change to the service, and status 2 hands off to a ConfirmMessagePopup for a second
 * confirmation. OnAppearing adapts sizes to the font scale and then loads statistics through
 * StatisticFriend when the relation state allows it.
 */
using JaldaVex.Resources;
using JaldaVex.Services;
using System;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Plugin.Geolocator;
using Rg.Plugins.Popup.Services;
using System.Collections.Generic;
using JaldaVex.Models;
using JaldaVex.CustomRenderer;
using Rg.Plugins.Popup.Extensions;
using Rg.Plugins.Popup.Pages;

namespace JaldaVex.Views.popup
{
    // Accept_x0020_or_x0020_decline_x0020_following_x0020_request
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AcceptFriendPopup : PopupPage
    {
        /// <summary>
        /// The related user passed to the constructor, read later by OnAppearing, by
        /// StatisticFriend for its labels and by the status-2 confirmation popup.
        /// </summary>
        ConnectedUserSimpleClient relatedUserGlobal;
        // 0 = attention, 1 = acceptRequest, 2 = interromp
        int switchInt = 0;
        public AcceptFriendPopup(bool type, string confirmMessage, string backMessage, ConnectedUserSimpleClient relatedUser)
        {
            InitializeComponent();
            relatedUserGlobal = relatedUser;
            // The flag sets only the question text: false asks whether to break the connection,
            // true asks whether to let the other user see your data. The action taken on confirm
            // depends on MeStatus, not on this flag.
            switch (type)
            {
                case false:
                    messageLbl.Text = "Vuoi interrompere il collegamento con " + relatedUser.UserRelatedUser.Name + " " + relatedUser.UserRelatedUser.LastName + "?";
                    break;
                case true:
                    messageLbl.Text = "Vuoi permettere a "+ relatedUser.UserRelatedUser.Name + " " + relatedUser.UserRelatedUser.LastName+ " di vedere i tuoi dati?";
                    break;
            }

            ConfirmBtn.Text = confirmMessage;
            BackBtn.Text = backMessage;

            // Disables both buttons and shows the spinner while it runs; the finally block hides
            // the spinner but does not re-enable the buttons.
            ConfirmBtn.Clicked += async (sender, args) =>
            {
                string messageResult = "";
                try
                {
                    
                    indicator.IsRunning = true;
                    indicator.IsVisible = true;
                    BackBtn.IsEnabled = false;
                    ConfirmBtn.IsEnabled = false;

                    // The request starts as NONE and only MeStatus 1 moves it to CONFIRMED, which
                    // is the only path that calls the service. Any other MeStatus falls through to
                    // the final else with an empty message.
                    ConnectToUserClient req = new ConnectToUserClient() { UserIdToConnect = relatedUser.UserRelatedUser.Id, State = ConnectedType.NONE };

                    // Checking current state to figure out what to ask
                    switch (relatedUser.MeStatus)
                    {
                        // switchInt is a field, so each click resets it here; a value left over
                        // from an earlier click cannot leak into the result popup.
                        case 1:
                            req.State = ConnectedType.CONFIRMED;
                            messageResult = "Collegamento riuscito!";
                            switchInt = 0;
                            break;
                        // No request is built for status 2; the question text becomes the message
                        // of the next popup, and mode 2 is passed along with it.
                        case 2:
                            messageResult = "Sei sicuro di voler interrompere il collegamento con " + relatedUser.UserRelatedUser.Name + " " + relatedUser.UserRelatedUser.LastName + "?";
                            switchInt = 2;
                            break;
                    }

                    if (req.State == ConnectedType.CONFIRMED)
                    {
                        // Sends the status change authenticated with the session token; the
                        // returned Status flag decides whether success or an error is shown.
                        WSResult Result = await ServiceClient.SendData(Session.AUTH_TOKEN, "ConnectionUsersChangeStatus", req);

                        if (Result.Status)
                        {
                            // The broadcast is sent only after the service reports success, and
                            // before the success popup is pushed on top.
                            MessagingCenter.Send<AcceptFriendPopup>(this, "MESSAGING_CENTER_FRIENDSHIP_ACCEPTED");            
                            await Navigation.PushPopupAsync(new ConfirmMessagePopup(messageResult, switchInt, null));
                        }
                        else
                        {
                            // Prefers the server's user-facing message and falls back to a generic
                            // error text when there is none, always in mode 0.
                            if (Result.MessageForUser != null)
                            {
                                messageResult = Result.MessageForUser; switchInt = 0;
                            }
                            else
                            {
                                switchInt = 0;
                                messageResult = "Errore imprevisto";
                            }

                            await Navigation.PushPopupAsync(new ConfirmMessagePopup(messageResult, switchInt, null));
                        }
                    }
                    else
                    {
                        // Reached for every MeStatus other than 1. This popup sends nothing here;
                        // the related user and the current switchInt go to ConfirmMessagePopup
                        // instead.
                        await Navigation.PushPopupAsync(new ConfirmMessagePopup(messageResult, switchInt, relatedUserGlobal));
                    }
                    
                }
                catch (Exception ex)
                {
                    // A failed call or navigation is only logged and no result popup appears; the
                    // spinner is still hidden by the finally block.
                    Logger.INSTANCE.Log("Aggiornamento collegamento fallito", ex, GetType().FullName, "ConfirmBtn.Clicked");
                }
                finally
                {
                    indicator.IsRunning = false;
                    indicator.IsVisible = false;
                }
            };

            BackBtn.Clicked += async (sender, args) =>
            {
                // Pops every open popup on the stack, not only this one.
                await Navigation.PopAllPopupAsync();
            };
        }

        // Method that match with the user relevant stats
        async Task StatisticFriend(ConnectedUserSimpleClient relatedUserStatistics)
        {
            // Fills either the WithStatistics panel or the WithoutStatistics message, never both.
            // The path runs from the related user's vehicle list to that vehicle's last-week
            // statistics, then to a comparison with the current user's cached StatisticsLastWeek
            // data.
            try
            {
                indicatorStatistics.IsRunning = true;
                indicatorStatistics.IsVisible = true;

                // With no relation there are no service calls; the unavailable message is shown
                // straight away.
                if (relatedUserStatistics.RelatedUserStatus == ConnectedType.NONE)
                {
                    WithStatistics.IsVisible = false;

                    WithoutStatisticsLbl.Text = "Le statistiche di " + relatedUserGlobal.UserRelatedUser.Name + " non sono disponibili";
                    WithoutStatistics.IsVisible = true;
                }
                else
                {
                    Dictionary<string, string> hash = new Dictionary<string, string>();
                    hash.Add("UserId", relatedUserStatistics.UserRelatedUser.Id.ToString());

                    string sfilter = Services.Session.OnStringHashtable(hash);

                    // Filters VehicleUserClient records by the related user's Id and asks only for
                    // page 1 of PAGING_SIZE_SMALL items, so a default vehicle beyond that page is
                    // not found.
                    ParamsIn paramIn = new ParamsIn() { Id = 0, EntityName = "VehicleUserClient", Page = 1, PageSize = Session.PAGING_SIZE_SMALL, strFilters = sfilter };
                    WSResult result = await ServiceClient.GetData(Session.AUTH_TOKEN, "SelectRecord", paramIn, "sParamsIn");

                    if (result.Status && result.Object != null)
                    {
                        VehicleUserClient.RootUserVehicleObject userVehicle = Newtonsoft.Json.JsonConvert.DeserializeObject<VehicleUserClient.RootUserVehicleObject>(result.Object.ToString());

                        // A null list or a list with no vehicle flagged IsDefault both lead to the
                        // unavailable message.
                        if (userVehicle == null || userVehicle != null && !userVehicle.ListItems.Any(v => v.IsDefault))
                        {
                            WithoutStatistics.IsVisible = true;
                            WithoutStatisticsLbl.Text = "Le statistiche di "+ relatedUserGlobal.UserRelatedUser.Name + " non sono disponibili";
                            WithStatistics.IsVisible = false;
                        }
                        else
                        {
                            // The branch above has made sure a vehicle is flagged IsDefault.
                            VehicleUserClient vehicleRequest = userVehicle.ListItems.Where(v => v.IsDefault).FirstOrDefault();

                            // The statistics request carries only the default vehicle's Id.
                            ParamsIn paramIn2 = new ParamsIn() { Id = vehicleRequest.Id };
                            WSResult result2 = await ServiceClient.GetData(Session.AUTH_TOKEN, "GetStatisticsLastWeek", paramIn2, "sParamsIn");

                            // A failed call or an empty Object gives null here; the
                            // null-conditional Count then compares as false and also leads to the
                            // unavailable message.
                            var sParameters = result2.Object != null && result2.Status ? Newtonsoft.Json.JsonConvert.DeserializeObject<ParamsStatisticsOut>(result2.Object.ToString()) : null;
                            if (sParameters?.ListStatistics.Count > 0)
                            {
                                // Both values come from the last entry of ListStatistics and the
                                // last point of its series; an empty ListStatistics shows the
                                // unavailable message below.
                                OtherPosition.Text = sParameters.ListStatistics.LastOrDefault().Position.LastOrDefault().ToString();
                                OtherScore.Text = Convert.ToInt32(sParameters.ListStatistics.LastOrDefault().Score.LastOrDefault()).ToString();    
                                OtherUser.Text = relatedUserStatistics.UserRelatedUser.Name;
                                OtherProfileImage.Source = relatedUserStatistics.ImgUriRelatedUser;
                                MyProfileImage.Source = Session.ConnectedUser.ImgUri;

                                // The user's own figures come from the StatisticsLastWeek
                                // singleton, not from a service call; without them the layout
                                // collapses to a single message.
                                if (StatisticsLastWeek.Instance.DataPoints != null)
                                {
                                    MyPosition.Text = StatisticsLastWeek.Instance.DataPoints?.Position?.LastOrDefault().ToString();
                                    MyScore.Text = Convert.ToInt32(StatisticsLastWeek.Instance.DataPoints?.Score?.LastOrDefault()).ToString();

                                    // Hide all images on the right panel
                                    OtherImagePosition.IsVisible = false;
                                    OtherImageScore.IsVisible = false;

                                    // Position change Image
                                    if (sParameters.ListStatistics.LastOrDefault().Position.LastOrDefault() < StatisticsLastWeek.Instance.DataPoints?.Position?.LastOrDefault())
                                    {
                                        OtherImagePosition.Source = "green_arrow.png";
                                        MeImagePosition.Source = "red_arrow.png";
                                        OtherImagePosition.IsVisible = true;
                                        MeImagePosition.IsVisible = true;

                                    // True if its smaller
                                    }
                                    else
                                    {
                                        OtherImagePosition.Source = "red_arrow.png";
                                        MeImagePosition.Source = "green_arrow.png";
                                        OtherImagePosition.IsVisible = true;
                                        MeImagePosition.IsVisible = true;
                                    }

                                    // Score change Image
                                    if (sParameters.ListStatistics.LastOrDefault().Score.LastOrDefault() > StatisticsLastWeek.Instance.DataPoints?.Score?.LastOrDefault())
                                    {
                                        OtherImageScore.Source = "green_arrow.png";
                                        MeImageScore.Source = "red_arrow.png";
                                        OtherImageScore.IsVisible = true;
                                        MeImageScore.IsVisible = true;
                                    }
                                    else
                                    {
                                        OtherImageScore.Source = "red_arrow.png";
                                        MeImageScore.Source = "green_arrow.png";
                                        OtherImageScore.IsVisible = true;
                                        MeImageScore.IsVisible = true;
                                    }

                                    // Runs after the score arrows are set, so equal scores replace
                                    // both score arrows with the equals image.
                                    if (sParameters.ListStatistics.LastOrDefault().Score.LastOrDefault() == StatisticsLastWeek.Instance.DataPoints?.Score?.LastOrDefault())
                                    {
                                        OtherImageScore.Source = "equals.png";
                                        MeImageScore.Source = "equals.png";
                                        OtherImagePosition.IsVisible = true;
                                        MeImagePosition.IsVisible = true;
                                    }
                                }
                                else
                                {
                                    // Hides my position column, stretches my score block across 3
                                    // columns and ColumnLayout down 4 rows, so the message fills
                                    // the freed space.
                                    MyPositionLayout.IsVisible = false;
                                    Grid.SetColumnSpan(MyScoreLayout, 3);
                                    Grid.SetRowSpan(ColumnLayout, 4);

                                    MyScore.Text = "Non hai statistiche";
                                }

                                WithStatistics.IsVisible = true;
                                WithoutStatistics.IsVisible = false;
                            }
                            else
                            {
                                WithStatistics.IsVisible = false;

                                WithoutStatisticsLbl.Text = "Le statistiche di " + relatedUserGlobal.UserRelatedUser.Name + " non sono disponibili";
                                WithoutStatistics.IsVisible = true;
                            }
                        }
                    }
                }
                
                

            }
            catch (Exception ex)
            {
                Logger.INSTANCE.Log("Statistiche Amico non riuscite", ex, GetType().FullName, "StatisticFriend()");
            }
            finally
            {
                indicatorStatistics.IsRunning = false;
                indicatorStatistics.IsVisible = false;
            }
        }

        /// <summary>
        /// Same effect as BackBtn: pops every open popup.
        /// </summary>
        async void Close( object o, EventArgs te )
        {
            await Navigation.PopAllPopupAsync();
        }

        /// <summary>
        /// async void because it overrides a void method; StatisticFriend catches its own
        /// exceptions, so no error escapes from the awaited call.
        /// </summary>
        protected override async void OnAppearing()
        {
            base.OnAppearing();

            // Responsive 
            var fontsize = Math.Round(DependencyService.Get<Services.IGetFontSize>().IGetFontSize(), 1);
            // The scale is rounded to one decimal first: 1.12 rounds to 1.1 and keeps the default
            // sizes, while 1.2 enlarges the stats area to 200 and uses Medium label fonts.
            if (fontsize > 1.1)
            {
                LayoutStatisticsHeight.HeightRequest = 200;
                ScoreLbl.FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label));
                PositionLbl.FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label));
            }

            // NONE still enters StatisticFriend so that it can show the unavailable message; any
            // other state hides the whole statistics area, message included.
            if (relatedUserGlobal.RelatedUserStatus == ConnectedType.CONFIRMED || relatedUserGlobal.RelatedUserStatus == ConnectedType.NONE)
            {                
                await StatisticFriend(relatedUserGlobal);
            }
            else
            {
                WithStatistics.IsVisible = false;
                WithoutStatistics.IsVisible = false;
                LayoutStatisticsHeight.IsVisible = false;
            }
        }
    }
}
