/*
 * Runs the profile page of the signed-in user: it fills labels from Session.ConnectedUser, shows
 * the level title and sharing code, and lists the user's connections with a follow status for
 * each. The constructor subscribes to MessagingCenter messages from the friendship and profile
 * popups so that each change reloads the connection list, and it wires the search button to look
 * up other users by code. OnLoadWaintingConnectionsUsers fetches the connections into cUser and
 * MyConnection, sets status text and colours on every item, and switches between three panels: the
 * list, the empty notice and the error or offline notice. The search handler checks typed codes
 * against cUser, so it only knows about requests present at the last successful load.
 */
using JaldaVex.CustomRenderer;
using JaldaVex.Helpers;
using JaldaVex.Models;
using JaldaVex.Services;
using JaldaVex.Views.popup;
using Newtonsoft.Json;
using Plugin.Connectivity;
using Plugin.FacebookClient;
using Rg.Plugins.Popup.Extensions;
using Rg.Plugins.Popup.Pages;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace JaldaVex.Views
{
    [XamlCompilationAttribute (XamlCompilationOptions.Compile)]
    public partial class ProfilePage : ContentPage
    {
        /// <summary>
        /// Response of the most recent ConnectionUsersSelect call, overwritten on each reload;
        /// UpdateUser declares a local of the same name, so only the connection load writes this
        /// field.
        /// </summary>
        private WSResult result;
        /// <summary>
        /// Deserialized result of the last successful connection load, null until one completes;
        /// the search handler reads it to refuse codes already in the list.
        /// </summary>
        private ConnectedUserSimpleClientList cUser;
        /// <summary>
        /// Items bound to myConnectionList; TapGestureListConnection uses its Count to size the
        /// expanded list.
        /// </summary>
        private List<ConnectedUserSimpleClient> MyConnection;
        public ProfilePage()
        {
            InitializeComponent ();
            PageHelper.EnsureTopPadding(this);

            // On iOS only, the page sets its tab icon, a 20-unit top margin, black search text and
            // a 60-unit search bar height.
            if (Device.RuntimePlatform == Device.iOS)
            {
                Icon = "profile_tool.png";
                MasterLayout.Margin = new Thickness(0, 20, 0, 0);
                search.TextColor = Color.FromHex("#000000");
                search.HeightRequest = 60;
            }
            testAlertLbl.IsVisible = false;
            // The testing banner appears only when Session.Base_Url equals the fixed testing
            // endpoint exactly, since string.Equals here is ordinal and case-sensitive.
            if (Session.Base_Url.Equals("https://testing.example/api/WebServices"))
            {
                testAlertLbl.Text = " TESTING ";
                testAlertLbl.IsVisible = true;
            }

            // This singleton event keeps a reference to this page for as long as the handler
            // stays attached; the banner's is attached while the page is shown.
            StatisticsLastWeek.Instance.OnStatisticsCompleted += Statistic_OnStatisticsCompleted;

            // A null Name or LastName adds nothing to the concatenation, so the label shows the
            // other part with a space beside it.
            nameLastnameLabel.Text = Session.ConnectedUser.Name + " " + Session.ConnectedUser.LastName;

            // A Facebook login shows FBMenu and hides the nickname; any other login shows the
            // standard Menu plus the nickname.
            if (CrossFacebookClient.Current != null && CrossFacebookClient.Current.IsLoggedIn)
            {
                NicknameLabel.IsVisible = false;
                FBMenu.IsVisible = true;
                Menu.IsVisible = false;
            }
            else
            {
                FBMenu.IsVisible = false;
                Menu.IsVisible = true;
                NicknameLabel.IsVisible = true;
                NicknameLabel.Text = Session.ConnectedUser.Nickname;
            }

            ProflidiGuida.Text = Session.ConnectedUser.Level.Title;
            codeLabel.Text = Session.ConnectedUser.Code;

            loadLevels();
            // LoadList does not wait for the fetch, so the constructor goes on to subscribe and
            // wire the search gesture while the connections load; failures there are logged, not
            // thrown here.
            LoadList(); ;

           

            // MessagingCenter matches the sender type as well as the message name, so only
            // messages sent with an Object sender reach this handler; a vehicle change refreshes
            // the user record and profile image, not the connection list.
            MessagingCenter.Subscribe<Object>(this, "MESSAGING_CENTER_VEHICLE_CHANGED", (sender) =>
            {
                UpdateUser();

            });
            // Accepting, refusing or adding a friend in a popup changes a relationship on the
            // server, so each of these messages reloads the list to show the new statuses.
            MessagingCenter.Subscribe<AcceptFriendPopup>(this, "MESSAGING_CENTER_FRIENDSHIP_ACCEPTED", (sender) =>
            {
                LoadList();
            });
            MessagingCenter.Subscribe<ConfirmMessagePopup>(this, "MESSAGING_CENTER_FRIENDSHIP_REFUSED", (sender) =>
            {
                LoadList();
            });

            MessagingCenter.Subscribe<AddFriendPopup>(this, "MESSAGING_CENTER_NEW_FRIEND", (sender) =>
            {
                LoadList();
            });
            MessagingCenter.Subscribe<ModifyProfilePopup>(this, "UPDATE_USER_PROFILE", onUpdateUserProfile);

            // The search handler checks the input locally first and queries the server only when
            // every check passes.
            var searchFriendGesture = new TapGestureRecognizer();
            searchFriendGesture.Tapped += async (sender, e) =>
            {
                // Without a connection on a supported device the tap does nothing and shows no
                // message.
                if (!CrossConnectivity.IsSupported || CrossConnectivity.Current.IsConnected)
                {
                    try
                    {
                        // exist means the search stops before any request: it is set for empty
                        // input, for the user's own code, or for a code already among the loaded
                        // connections; typing one's own code, for example, only shows a toast.
                        bool exist = false;
                        if (String.IsNullOrEmpty(search.Text))
                        {

                            DependencyService.Get<IGetToast>().GetToast("Inserire il codice da ricercare!", "", false);
                            exist = true;

                        }
                        else if (search.Text.Equals(Session.ConnectedUser.Code))
                        {

                            DependencyService.Get<IGetToast>().GetToast("Non puoi aggiungerti ai tuoi collegamenti!", "", false);
                            exist = true;

                        }
                        else if (cUser != null && cUser.ListItems.Count > 0)
                        {
                            // The comparison is exact and case-sensitive, and the loop stops at
                            // the first connection whose code matches.
                            foreach (ConnectedUserSimpleClient single in cUser.ListItems)
                            {
                                if (single.UserRelatedUser.Code.Equals(search.Text))
                                {
                                    DependencyService.Get<IGetToast>().GetToast("Hai già inoltrato la richiesta a questo contattato!", "", false);
                                    exist = true;
                                    break;
                                }
                            }
                        }

                        if (!exist)
                        {
                            // The spinner starts before the length check, and the finally block
                            // stops it on every path, including the too-short toast.
                            indicatorSearchBar.IsRunning = true;
                            // At least four characters are needed: "abc" (length 3) gets the
                            // toast, while "abcd" is sent.
                            if (!String.IsNullOrEmpty(search.Text) && search.Text.Length > 3)
                            {
                                // Asks for the first page of PAGING_SIZE_SMALL results and passes
                                // the raw search text as the filter; UpdateUser sends a serialized
                                // dictionary instead.
                                ParamsIn paramsFriend = new ParamsIn
                                {
                                    PageSize = Session.PAGING_SIZE_SMALL,
                                    Page = 1,
                                    EntityName = "UserClient",
                                    strFilters = search.Text

                                };

                                WSResult resultFriendConnection = await ServiceClient.GetData(Session.AUTH_TOKEN, "SelectUserByName", paramsFriend,"sParamsIn");

                                // When Status is false no message is shown; the finally block only
                                // stops the spinner.
                                if (resultFriendConnection.Status)
                                {
                                    UserClientList userFriend = JsonConvert.DeserializeObject<UserClientList>(resultFriendConnection.Object.ToString());
                                    if (userFriend != null && userFriend.ListItems != null && userFriend.ListItems.Count > 0)
                                    {
                                        AddFriendPopup friendPopup = new AddFriendPopup(userFriend.ListItems.FirstOrDefault(), userFriend.ListItems.FirstOrDefault()?.ImgUri);
                                        search.Text = string.Empty;
                                        // The search box is cleared first; one match opens
                                        // AddFriendPopup directly, and several open
                                        // ListFriendFound with the whole list to pick from.
                                        if (userFriend.ListItems.Count == 1)
                                        {
                                            await Navigation.PushPopupAsync(new AddFriendPopup(userFriend.ListItems.FirstOrDefault(), userFriend.ListItems.FirstOrDefault().ImgUri));
                                        }
                                        else
                                        {
                                            await Navigation.PushPopupAsync(new ListFriendFound(userFriend));
                                        }
                                    }
                                    else
                                    {
                                        // A successful call with a null or empty list tells the
                                        // user that no one was found.
                                        String message = "Utente non trovato";
                                        search.Text = string.Empty;
                                        await Navigation.PushPopupAsync(new ConfirmMessagePopup(message, 0, null));
                                    }
                                }
                            }
                            else
                                DependencyService.Get<IGetToast>().GetToast("La lunghezza della ricerca deve essere di almeno 4 caratteri", "", false);
                        }


                    }
                    catch (Exception ex)
                    {
                        // Any exception in the lookup, whether network or deserialization, clears
                        // the box, shows this message in a popup and logs the error.
                        String message = "Si è verificato un errore e non è stato possibile trovare l'utente richiesto";
                        search.Text = string.Empty;
                        await Navigation.PushPopupAsync(new ConfirmMessagePopup(message, 0, null));

                        Logger.INSTANCE.Log("Ricerca collegamento fallita", ex, "JaldaVex.Views.ProfilePage", "search.SearchButtonPressed");

                    }
                    finally
                    {
                        indicatorSearchBar.IsRunning = false;
                    }
                }
            };
            SearchNameBtn.GestureRecognizers.Add(searchFriendGesture);


        }

        /// <summary>
        /// Reloads the signed-in user by Id through SelectRecord, using a one-entry filter
        /// dictionary serialized by Session.OnStringHashtable, and replaces Session.ConnectedUser
        /// with the first returned item. Only ProfileImage is refreshed: the name, nickname and
        /// code labels keep the values the constructor set. As an async void method it cannot be
        /// awaited, and errors are only logged.
        /// </summary>
        public async void UpdateUser()
        {
            try
            {
                Dictionary<string, string> filter = new Dictionary<string, string>();
                filter.Add("Id", Session.ConnectedUser.Id.ToString());
                string filterString = Session.OnStringHashtable(filter);

                ParamsIn paramsIn = new ParamsIn
                {
                    Id = 0,
                    EntityName = "UserClient",
                    Page = 1,
                    PageSize = Session.PAGING_SIZE_SMALL,
                    strFilters = filterString
                };


                WSResult result = await ServiceClient.GetData(Session.AUTH_TOKEN, "SelectRecord", paramsIn, "sParamsIn");

                if (result.Status)
                {
                    UserClientList user = JsonConvert.DeserializeObject<UserClientList>
                        (result.Object.ToString());
                    // An empty result list makes FirstOrDefault return null and
                    // Session.ConnectedUser becomes null, which is why the next check tests for
                    // null before reading ImgUri.
                    Session.ConnectedUser = user.ListItems.FirstOrDefault();
                    if (Session.ConnectedUser != null && !String.IsNullOrEmpty(Session.ConnectedUser.ImgUri))
                    {
                        ProfileImage.Source = Session.ConnectedUser.ImgUri;
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.INSTANCE.Log("Errore select record utente", ex, "JaldaVex.Views.ProfilePage", "UpdateUser()");
            }
        }
        /// <summary>
        /// Lets the constructor and the message handlers, which are not async, start the connection
        /// load without awaiting it.
        /// </summary>
        private async void LoadList()
        {
            await OnLoadWaintingConnectionsUsers();
        }

        /// <summary>
        /// The tap parameter is the tapped connection. MeStatus 1 opens the popup with type true, 2
        /// with type false, both with Si/No labels; any other value opens it with type false and
        /// empty labels. Any exception, including a parameter of another type, is ignored.
        /// </summary>
        private async void OnItemTap(object sender, EventArgs e)
        {
            try
            {
                ConnectedUserSimpleClient relatedUser = (ConnectedUserSimpleClient)((TappedEventArgs)e).Parameter;
                string confirmMessage = "";
                string backMessage = "";
                bool type = false;
                switch (relatedUser.MeStatus)
                {

                    case 1:
                        type = true;
                        confirmMessage = "Si";
                        backMessage = "No";
                        break;
                    case 2:
                        type = false;
                        confirmMessage = "Si";
                        backMessage = "No";

                        break;

                }

                await Navigation.PushPopupAsync(new AcceptFriendPopup(type, confirmMessage, backMessage, relatedUser));
            }
            catch { }



        }
        private void Banner_OnBannerChanged(object sender, BannerEventArgs e)
        {
            updateBanner(e.CurrentPosition);
        }
        private void updateBanner(int position)
        {
            // The image is changed on the main thread. If position is out of range, the indexer
            // throws after Source has been set to an empty string, and the catch leaves the banner
            // blank.
            Device.BeginInvokeOnMainThread(() =>
            {
                try
                {
                    imageBanner.Source = null;
                    imageBanner.Source = string.Empty;
                    imageBanner.Source = Xamarin.Forms.ImageSource.FromResource(BannerManager.Instance.Banners[position].ImageUrl);

                }
                catch { }
            });

        }
        /// <summary>
        /// Raised by the StatisticsLastWeek singleton when its data is ready; the score label is
        /// then redrawn from that instance.
        /// </summary>
        private void Statistic_OnStatisticsCompleted(object sender, EventArgs e)
        {
            updateStatistic();
        }


        private void loadLevels()
        {
        }
        /// <summary>
        /// Reloads the connection list once a friend has been added.
        /// </summary>
        private async void FriendPopup_OnAddedFriendCompleted(object sender, EventArgs e)
        {
            await OnLoadWaintingConnectionsUsers();
        }
        private async Task OnLoadWaintingConnectionsUsers()
        {
            // The same connectivity rule as the search: the load runs when the plugin is
            // unsupported or the device is connected, and otherwise the offline panel is shown.
            if (CrossConnectivity.IsSupported == false || (CrossConnectivity.IsSupported && CrossConnectivity.Current.IsConnected == true))
            {
                noConnectivity.IsVisible = false;
                try
                {
                    // The connection list is requested with null parameters; the server works out
                    // which user it is for from the auth token.
                    result = await ServiceClient.GetData(Session.AUTH_TOKEN, "ConnectionUsersSelect",null, "sParamsIn");


                    if (result.Status)
                    {

                        cUser = JsonConvert.DeserializeObject<ConnectedUserSimpleClientList>(result.Object.ToString());
                        if (cUser != null)
                        {
                            // An empty list shows the no-friends panel and hides the list.
                            if (cUser.ListItems.Count == 0)
                            {
                                noFriendList.IsVisible = true;
                                myConnectionList.IsVisible = false;
                                noConnectivity.IsVisible = false;
                            }
                            else
                            {
                                MyConnection = new List<ConnectedUserSimpleClient>();
                                noFriendList.IsVisible = false;
                                noConnectivity.IsVisible = false;
                                foreach (ConnectedUserSimpleClient single in cUser.ListItems)
                                {
                                    MyConnection.Add(single);
                                }

                                bool controlFriend = false;
                                // RelatedUserStatus 1 gives a grey "In attesa" and 2 a green
                                // "Segui". With 0 the item gets a red "Non ti segue più" as its Me
                                // text, its related text comes from MeStatus, and controlFriend
                                // stops the MeStatus switch below from overwriting that red text.
                                // For example, Related 0 with Me 2 shows "Non ti segue più" in red
                                // and "Segui" in green, while Related 2 with Me 1 shows "Segui"
                                // and a grey "In attesa". Values outside 0 to 2 leave the item's
                                // text unset.
                                foreach (ConnectedUserSimpleClient single in MyConnection)
                                {
                                    switch (single.RelatedUserStatus)
                                    {

                                        case 1:
                                            single.TextStatusRelated = "In attesa";
                                            single.ColorStatusLevelRelated = "#666";
                                            break;
                                        case 2:
                                            single.TextStatusRelated = "Segui";
                                            single.ColorStatusLevelRelated = "#349800";
                                            break;
                                        case 0:
                                            single.TextStatusMe = "Non ti segue più";
                                            single.ColorStatusLevelMe = "#bc0505";
                                            if (single.MeStatus == 1)
                                            {
                                                single.TextStatusRelated = "In attesa";
                                                single.ColorStatusLevelRelated = "#666";
                                                controlFriend = true;
                                            }
                                            else if (single.MeStatus == 2)
                                            {
                                                single.TextStatusRelated = "Segui";
                                                single.ColorStatusLevelRelated = "#349800";
                                                controlFriend = true;
                                            }

                                            break;

                                    }
                                    switch (single.MeStatus)
                                    {
                                        case 1:
                                            if (!controlFriend)
                                            {
                                                single.TextStatusMe = "In attesa";
                                                single.ColorStatusLevelMe = "#666";
                                            }
                                            break;
                                        case 2:
                                            if (!controlFriend)
                                            {
                                                single.TextStatusMe = "Ti segue";
                                                single.ColorStatusLevelMe = "#349800";
                                            }
                                            break;
                                    }
                                    // Cleared for each item so that a flag set by one connection
                                    // does not suppress the Me text of the next.
                                    controlFriend = false;

                                }
                                // A new list is assigned on every load, so the ListView rebinds to
                                // fresh items with their computed status text.
                                myConnectionList.ItemsSource = MyConnection;
                                myConnectionList.IsVisible = true;
                            }
                        }
                        else
                        {
                            noFriendList.IsVisible = true;
                            noConnectivity.IsVisible = false;
                            myConnectionList.IsVisible = false;
                        }

                    }
                    else
                    {
                        // A failed call shows the server's MessageForUser when there is one, or a
                        // generic error, in the error panel.
                        if (!String.IsNullOrEmpty(result.MessageForUser))
                            errorLbl.Text = result.MessageForUser;
                        else
                            errorLbl.Text = "Errore imprevisto";
                        noConnectivity.IsVisible = true;
                        noFriendList.IsVisible = false;
                        myConnectionList.IsVisible = false;
                    }
                }

                catch (Exception ex)
                {
                    // Exceptions are only logged; the panels keep their previous visibility, apart
                    // from the offline panel hidden above.
                    Logger.INSTANCE.Log("Recupero connessioni fallito", ex , "JaldaVex.Views.ProfilePage" , "OnLoadConnectionsUsers()");
                }
            }
            else
            {
                noConnectivity.IsVisible = true;
                noFriendList.IsVisible = false;
                myConnectionList.IsVisible = false;
            }
        }
        private async void OnLogoutClicked(object o, EventArgs e)
        {
            await Navigation.PushPopupAsync(new LogoutPopup());
        }
        private async void OnModifyProfileClicked(object o, EventArgs e)
        {
            await Navigation.PushPopupAsync(new ModifyProfilePopup(false));
        }
        /// <summary>
        /// Handles UPDATE_USER_PROFILE from ModifyProfilePopup by reloading the connection list;
        /// the user record itself is not fetched again here.
        /// </summary>
        private async void onUpdateUserProfile(ModifyProfilePopup sender)
        {
            await OnLoadWaintingConnectionsUsers();
        }
        private async void OnChangePasswordClicked(object o, EventArgs e)
        {
            await Navigation.PushPopupAsync(new ChangePasswordPopup());
        }
        private async void OnShowSetting(object o, EventArgs e)
        {
            await Navigation.PushPopupAsync(new Setting());
        }
        private async void OnSendImageUserClicked(object sender, EventArgs e)
        {
            String message = "Vuoi cambiare l'immagine del tuo profilo?";

            // The current image is offered as a preview only when the user has a non-empty
            // ImgUriForceNoCache; otherwise the popup gets null. The true passed to PushPopupAsync
            // animates the popup.
            ImageSource img = Session.ConnectedUser != null && !String.IsNullOrEmpty(Session.ConnectedUser.ImgUriForceNoCache) ? ProfileImage.Source : null;
            await Navigation.PushPopupAsync(new ConfirmChangeImagePopup(message, img, true), true);
        }
        private void updateStatistic()
        {
            if (StatisticsLastWeek.Instance.IsAvaliable)
            {
                // "N0" formats with group separators and no decimals in the current culture, for
                // example 12345 as "12,345" in en-US. If DataPoints or Score is null, the
                // null-conditional chain gives null and the label is cleared.
                ScoreLbl.Text = StatisticsLastWeek.Instance.DataPoints?.Score?.LastOrDefault().ToString("N0");
                ScoreLbl.FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label));
            }
            else
            {
                ScoreLbl.Text = "Dati non disponibili";
                ScoreLbl.FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label));
            }

        }

        /// <summary>
        /// Copies the displayed code through the platform clipboard service, then confirms with a
        /// toast.
        /// </summary>
        private void OnShowCode(object sender, EventArgs e)
        {
            DependencyService.Get<IClipBoard>().StringCopyToClipBoard(codeLabel.Text);
            DependencyService.Get<IGetToast>().GetToast("Codice copiato", "", false);
        }

        private async void OnShowInfo(object sender, EventArgs e)
        {
            String message = "Condividi questo codice con i tuoi amici per connetterti con loro!";
            string title = "Collegati con chi vuoi";
            await Navigation.PushPopupAsync(new InformationPopup(title, message, true, 1), true);


        }


        /// <summary>
        /// Switches the list between a collapsed height of 280 and a height for every row. It
        /// expands only when the height is exactly 280 and there are more than three connections;
        /// for example, 6 items with RowHeight 60 give 360. The height is computed before the
        /// reload, and any result below 280 is raised back to 280, so 4 rows of 50 (200) become
        /// 280. Any other state collapses the list to 280 and shows the down arrow.
        /// </summary>
        private async void TapGestureListConnection(object o, EventArgs te)
        {
            StackLayout layout = (StackLayout)o;
            // The expand arrow is the page's ExpandImg field, built with the page in code.
            var img = ExpandImg;
            if (myConnectionList.HeightRequest == 280 && MyConnection != null && MyConnection.Count > 3)
            {
                myConnectionList.HeightRequest = MyConnection.Count * myConnectionList.RowHeight;
                await OnLoadWaintingConnectionsUsers();
                if (myConnectionList.HeightRequest < 280)
                {
                    myConnectionList.HeightRequest = 280;
                }
                img.Source = "up_arrow_white.png";
            }
            else
            {
                myConnectionList.HeightRequest = 280;
                img.Source = "down_arrow_white.png";
            }
        }

        /// <summary>
        /// Opens the redirect URL of the banner at BannerManager's current position in the system
        /// browser.
        /// </summary>
        private void TapGestureRecognizer_Tapped(object sender, EventArgs e)
        {
            Device.OpenUri(new Uri(BannerManager.Instance.Banners[BannerManager.Instance.CurrentPosition].RedirectToUrL));
        }
    }
}
