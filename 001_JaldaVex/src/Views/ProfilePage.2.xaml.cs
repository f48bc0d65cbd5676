using System;
using System.Collections.Generic;
using System.Linq;
using Plugin.FacebookClient.Abstractions;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using JaldaVex.Popups;
using JaldaVex.Model;
using Newtonsoft.Json.Linq;
using Plugin.Connectivity;
using System.IO;
using System.Threading.Tasks;
using System.Security.Cryptography;
using System.Text;
using JaldaVex.Utility;
using Plugin.LocalNotifications;
using Plugin.LocalNotifications.Abstractions;
using JaldaVex.Model.Enums;
using JaldaVex.Utility.Enums;
using JaldaVex.CustomRenderer;

namespace JaldaVex.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ProfilePage : ContentPage
    {
        User itemUserSelected = null;
        System.Timers.Timer timerRetriveFriendList;
        GenericResponseObject responseBackUserSearch = null;

        private StackLayout MasterLayout;
        private Image imageBanner;
        private Label testAlertLbl;
        private CircleImg ProfileImage;
        private Label nameLastnameLabel;
        private Label NicknameLabel;
        private Label ProflidiGuida;
        private Label codeLabel;
        private Image InfoImage;
        private StackLayout FBMenu;
        private Label lblModifyProfileFB;
        private Image IncompliteProfileFB;
        private Label SettingLblFB;
        private Label LogOutLblFB;
        private Grid Menu;
        private Label lblModifyProfile;
        private Image IncompliteProfile;
        private Label SettingLbl;
        private StackLayout PasswordLbl;
        private Label lbPasswordChange;
        private Label LogOutLbl;
        private Label MarcaeModello;
        private Label ScoreLbl;
        private Entry search;
        private Label SearchNameBtn;
        private ActivityIndicator indicatorSearchBar;
        private StackLayout noFriendList;
        private Image myConnectionImage;
        private Label myConnLbl;
        private StackLayout noConnectivity;
        private Label errorLbl;
        private ListView myConnectionList;
        private StackLayout ExpandListlayout;
        private Image ExpandImg;

        public ProfilePage()
        {
            InitializeComponent();
        }

        #region TapGesture profile photo
        public void TapGestureRecognizer_Tapped(object sender, EventArgs e)
        {
        }
        #endregion

        #region Event for showing popup
        public void OnShowSetting(object sender, EventArgs e)
        {
            // When the banner is hidden, the page is in the blocked state set by ErrorMessage. The
            // first tap only restores the page and returns, so the settings popup opens on the
            // second tap.
            if(imageBanner.IsVisible == false)
            {
                imageBanner.IsVisible = true;
                testAlertLbl.IsVisible = false;
                MasterLayout.InputTransparent = false;
                MasterLayout.Opacity = 1;
                return;
            }
            // A non-null idFBCRM selects the Facebook variant of the popup menu.
            if (Members.idFBCRM != null)
            {
                PopupNavigation.Instance.PushAsync(new PopupMenusFB(PopupForm.Settings, null, this));
            }
            else
            {
                PopupNavigation.Instance.PushAsync(new PopupMenus(PopupForm.Settings, null, this));
            }
            RemoveListManageConnection();
        }

        /// <summary>
        /// Unlike OnShowSetting, this always restores the page and then goes on to open the popup
        /// in the same tap.
        /// </summary>
        public void OnShowInfo(object sender, EventArgs e)
        {
            if (imageBanner.IsVisible == false)
                imageBanner.IsVisible = true;
            testAlertLbl.IsVisible = false;
            MasterLayout.InputTransparent = false;
            MasterLayout.Opacity = 1;

            if (Members.idFBCRM != null)
            {
                PopupNavigation.Instance.PushAsync(new PopupMenusFB(PopupForm.Info, null, this));
            }
            else
            {
                PopupNavigation.Instance.PushAsync(new PopupMenus(PopupForm.Info, null, this));
            }
            RemoveListManageConnection();
        }
        #endregion

        #region method for Change Password (Not his case)
        void OnChangePasswordClicked(object sender, EventArgs e)
        {
            // For Facebook users the password change does nothing.
            if (Members.idFBCRM != null)
            {
            }
            else
            {
                // metodo per popup change password
                PopupNavigation.Instance.PushAsync(new PopupChangePassword(this));
            }
        }
        #endregion

        #region method for logout
        void OnLogoutClicked(object sender, EventArgs e)
        {
            PopupNavigation.Instance.PushAsync(new PopupGeneral($"{Message.AlertUserQuestMessage}: Log-out", Message.LogoutMessage, "Torna indietro", "Esci", OnLogoutSelected, null));
        }

        private void OnLogoutSelected(string answer)
        {
            // Only the exact "Esci" answer logs out. It must match the button text passed in
            // OnLogoutClicked. Any other answer, including "Torna indietro", leaves everything
            // untouched.
            if (answer == "Esci")
            {
                // metodo per cancellare le notifiche
                LocalNotificationPlugin.NotificationIdList = null;
                // Notifications are cleared first so that nothing scheduled for the old session
                // fires after logout.
                CrossLocalNotifications.Current.CancelAll();

                // The retrieve loop is stopped only when its flag says it is running.
                if (App.bTimerRetriveRequest == true)
                    App.LoopStop();
                // Every in-memory session field is reset here. A field added to Members and not
                // reset here carries over to the next user who logs in.
                Members.GamificationPoints = null;
                Members.loyaltyTierTierCodeField  = null;
                Members.SendImagePhotoId = null;
                Members.idFBCRM = null;
                Members.NicknameId = null;
                Members.NicknameDes = null;
                Members.IdCRM = null;
                Members.NumberRule = 13;
                MyConnection.ListConnection = null;

                Members.Guida = null;
                Members.TotaleVeicoli = null;
                Members.Company = null;
                Members.Stars = null;
                Members.Buoni_Ricevuti = null;
                Members.Notifiche = null;
                Members.Immagine = null;
                Members.Password = null;
                Members.maxCodeIdOffer = 0;
                Members.DataConnessione = null;

                Members.Email = null;
                Members.CodiceFiscale = null;
                Members.Nome = null;
                Members.Cognome = null;
                Members.Nazionalita = null;
                Members.Telefono = null;
                Members.Sesso = null;
                Members.DataNascita = null;
                Members.NazionalitaId = null;
                Members.RivenditoreId = null;
                Members.MarcaVeicolo = null;
                Members.ModelloVeicolo = null;
                Members.TargaVeicolo = null;
                Members.CodiceCliente = null;
                Members.iUnreadNotification = 0;
                Members.bWrongCredential = false;
                Members.SendImageBearer = null;
                Members.SendImageValue = null;
                Members.StarsTemp = null;
                Members.GamificationPointsTemp = null;

                Members.AutoScuola = null;
                Members.DataAssunzioneAutoscuola = null;
                Members.IdFiscaleAutoscuola = null;
                Members.IdMinisterialeAutoscuola = null;
                Members.RagioneSocialeAutoscuola = null;
                Members.SchoolName = null;

                FBUserClass.id = null;
                FBUserClass.first_name = null;
                FBUserClass.last_name = null;
                FBUserClass.email = null;
                FBUserClass.cover = null;


                //metodo per salvare i dati su app
                var appProperties = Xamarin.Forms.Application.Current.Properties;
                // These keys mirror the persisted session. A key left out here survives logout and
                // is read back on the next start.
                appProperties.Remove("Id");
                appProperties.Remove("Guida");
                appProperties.Remove("immagine");
                appProperties.Remove("TotaleVeicoli");
                appProperties.Remove("Company");
                appProperties.Remove("Punteggio");
                appProperties.Remove("Premi");
                appProperties.Remove("Gamification_points");
                appProperties.Remove("Notifiche");
                appProperties.Remove("PasswordAccesso");
                appProperties.Remove("Stars");
                appProperties.Remove("Buoni_Ricevuti");
                appProperties.Remove("IdCRM");
                appProperties.Remove("LoayltyTierCodeField");
                appProperties.Remove("sendImageId");
                appProperties.Remove("id_fb_crm");
                appProperties.Remove("NicknameId");
                appProperties.Remove("NicknameDes");
                appProperties.Remove("NumberRule");
                appProperties.Remove("maxCodeIdOffer");
                appProperties.Remove("DataConnessione");
                appProperties.Remove("MemberInformation");

                // To delete PushNotification Id/Key -> that's for ANDROID
                appProperties.Remove("Id_achievement");
                appProperties.Remove("Event_achievement");

                // Task.Run moves the await off the UI synchronization context, so blocking on
                // Result here does not wait on a continuation that needs this blocked thread. The
                // local tables are wiped before the stored credentials are removed and the login
                // page is shown.
                bool deleteData = Task.Run(async () => await MasterDataSQLite.DeleteMasterTable()).Result;

                if (Xamarin.Forms.Application.Current.Properties.ContainsKey("username"))
                {
                    appProperties.Remove("username");
                }
                if (Xamarin.Forms.Application.Current.Properties.ContainsKey("password"))
                {
                    appProperties.Remove("password");
                }
                if (Xamarin.Forms.Application.Current.Properties.ContainsKey("bLoginFacebook"))
                {
                    appProperties.Remove("bLoginFacebook");
                }
                appProperties.SavePropertiesAsync();

                // This blocks the UI thread for one second. The properties save above is started
                // and not awaited, so this is the only pause before the safe-finish task is
                // cancelled and the main page is replaced.
                Task.Delay(new TimeSpan(0, 0, 1)).Wait();
                LoadingPage.SafeFinishTask?.Cancel();

                LocalNotificationPlugin.BLogout = true;

                App.IsLogged = false;
                // A new NavigationPage as MainPage drops this page and its whole navigation stack,
                // so Back cannot return to the logged-out profile.
                Application.Current.MainPage = new NavigationPage(new LoginPage());
            }
        }
        #endregion

        #region TapGesture show QRCode id
        void OnShowCode(object sender, EventArgs e)
        {
            PopupNavigation.Instance.PushAsync(new PopupShowCode(Members.CodiceCliente));
        }
        #endregion

        #region SendImageId Image Tap
        // event for popup show image
        void OnSendImageUserClicked(object sender, EventArgs e)
        {
           PopupNavigation.Instance.PushAsync(new PopupSendImage(this));    
        }
        #endregion

        #region tappGesture for show road-map section : Section Incomplete, Modify , show list connection
         //   method on profile Tap
        void OnModifyProfileClicked(object sender, EventArgs e)
        {
            // Profile editing opens only for users without idFBCRM. For Facebook users the tap
            // does nothing.
            if(Members.idFBCRM == null)
            PopupNavigation.Instance.PushAsync(new PopupModifyProfile(this));
        }


        //  Gesture show profile incomplete section popup
        void MyStateStackLayout_Tapped(object sender, EventArgs e)
        {
            PopupNavigation.Instance.PushAsync(new PopupSectionIncomplite(this));
        }

        //  Gesture for load new personal list connection section
        void TapGestureListConnection(object sender, EventArgs e)
        {
            // This guards against a tap arriving before the layout fields are built.
            if (myConnectionList == null || search == null)
                return;

            // Collapsed, the list height is 0 and the footer is 40. Expanded, the list is 280 and
            // the footer is 310. The search entry is shown only while the list is expanded.
            if (myConnectionList.IsVisible == true)
            {
                myConnectionList.HeightRequest = 0;
                myConnectionList.IsVisible = false;
                ExpandImg.Source = ImageSource.FromFile("down_arrow_white.png");

                noConnectivity.IsVisible = false;
                noFriendList.IsVisible = false;
                search.IsVisible = false;
                ExpandListlayout.HeightRequest = 40;
            }
            else if (myConnectionList.IsVisible == false)
            {
                myConnectionList.HeightRequest = 280;
                myConnectionList.IsVisible = true;
                ExpandImg.Source = ImageSource.FromFile("up_arrow_white.png");

                noConnectivity.IsVisible = false;
                noFriendList.IsVisible = false;
                search.IsVisible = true;
                ExpandListlayout.HeightRequest = 310;
            }
        }
        #endregion

        #region method for search user on bar command
        public void OnSearchNameClicked(object sender, EventArgs e)
        {
            searchUserCommand();
        }

        private async void searchUserCommand()
        {
            // check internet connection
            if (CrossConnectivity.Current.IsConnected == false)
            {
                ErrorMessage(Message.ConnectivityErrorMessage);
                return;
            }

            indicatorSearchBar.IsRunning = true;
            string resultCheckLoggingData = "";
            // The token is generated off the UI thread. Failure is signalled by the "Generic
            // error" string that generateSHAToken returns from its catch, not by an exception.
            await Task.Run(async () =>
            {
                resultCheckLoggingData = await generateSHAToken();
            });

            if (resultCheckLoggingData.Equals("Generic error"))
            {
                ErrorMessage(Message.ConnectivityErrorMessage);
                return;
            }
            var resultSearch = await Task.Run(async () =>
            {
                // The return value of SearchUsers is discarded, and the result is read from the
                // responseBackUserSearch field. If nothing sets that field before this returns, it
                // stays null and the no-result branch runs.
                await WebServices.SearchUsers(RetriveLastToken(), Members.CodiceCliente, search.Text);
                return responseBackUserSearch;
            });

            if (resultSearch != null)
            {
                if (String.Compare(resultSearch.esito.stato, "OK", true) == 0)
                {
                    // results on get search user
                    indicatorSearchBar.IsRunning = false;

                    noFriendList.IsVisible = false;
                    noConnectivity.IsVisible = false;
                    myConnectionList.IsVisible = true;
                    // method for retriving info post click result search
                    var _search_result = new List<User> {
                        new User()
                            {
                                collegato = resultSearch.response_value.collegato,
                                codeid = resultSearch.response_value.codeid,
                                veicolo = resultSearch.response_value.veicolo,
                                immagine = resultSearch.response_value.immagine,
                                nickname = resultSearch.response_value.nickname
                            }
                    };

                    myConnectionList.ItemsSource = _search_result;
                    myConnectionList.HeightRequest = 120;
                    myConnectionList.IsVisible = true;
                    search.IsEnabled = true;
                }
                else
                {
                    if (resultCheckLoggingData.Equals("Generic error"))
                    {
                        ErrorMessage(Message.ConnectivityErrorMessage);
                        return;
                    }
                    indicatorSearchBar.IsRunning = false;
                    // no results on search user
                    search.Text = null;
                    myConnectionList.IsVisible = false;
                    noFriendList.IsVisible = false;
                    noConnectivity.IsVisible = true;
                    myConnectionList.HeightRequest = 0;
                    search.IsEnabled = true;
                }
            }
            else
            {
                // no results on search user
                search.Text = null;
                indicatorSearchBar.IsRunning = false;
                myConnectionList.IsVisible = false;
                noFriendList.IsVisible = false;
                noConnectivity.IsVisible = true;
                myConnectionList.HeightRequest = 0;
                search.IsEnabled = true;
            }
        }

        private async Task getSentImage()
        {
            var result = await Task.Run(async () => await WebServices.getImageInformation(RetriveLastToken()));
            if (String.Compare(result.esito.stato, "OK", true) == 0)
            {
                // All SendImage fields are cleared first, so if no photo matches they stay null
                // rather than keeping values from an earlier run.
                if (!(Members.sendImageId == null))
                {
                    Members.SendImageBearer = null;
                    Members.SendImageValue = null;
                    Members.SendImageLegalName = null;
                    Members.SendImageLegalSurname = null;
                    Members.SendImageCodeId = null;
                    if (result.photos.Data != null && result.photos.Data.Count > 0)
                    {
                        // The loop does not break, so when several approved photos share the id,
                        // the last one wins. Entries whose legal entity name contains "carly" in
                        // any case are skipped.
                        foreach (Photo ph in result.photos.Data)
                        {
                            if (String.Compare(ph.status, "approved", true) == 0)
                            {
                                if (String.Compare(ph.photoId, Members.sendImageId, true) == 0)
                                {
                                    if (ph.legalEntityName.ToLower().Contains("carly"))
                                        continue;
                                    Members.SendImageBearer = ph.bearer;
                                    Members.SendImageValue = ph.value;
                                    Members.SendImageLegalName = ph.legalEntityName;
                                    Members.SendImageLegalSurname = ph.legalEntitySurname;
                                    Members.SendImageCodeId = ph.id_cliente_valutatore;
                                    Members.SendImageId = ph.photoId;
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// This reads the SendImage fields filled by getSentImage, so it must run after that.
        /// Feedback is sent only after an "OK" status. A "ko" status shows the server error, and
        /// any other status returns false silently.
        /// </summary>
        async Task<bool> sendImage()
        {
            string bearer, value, cognome, codeid, legalName, photoId;

            bearer = Members.SendImageBearer;
            value = Members.SendImageValue;
            cognome = Members.Cognome;
            codeid = Members.CodiceCliente;
            legalName = Members.SendImageLegalName;
            photoId = Members.SendImageId;

            var result = await WebServices.SendImageCommand(bearer, value, codeid, legalName, cognome, photoId);
            if (String.Compare(result.esito.stato, "OK", true) == 0)
            {
                await WebServices.SendImageFeedback(bearer, value, codeid, legalName, cognome, photoId);
                return true;
            }
            else if (String.Compare(result.esito.stato, "ko", true) == 0)
            {
                ErrorMessage(result.esito.errore);
                return false;
            }
            return false;
        }

        /// <summary>
        /// The credentials are serialized to JSON and passed as a UTF-8 stream. Any exception in
        /// building the request, fetching the token or storing it becomes the "Generic error"
        /// string. On success the new token is stored through accessTokemManager with true.
        /// </summary>
        async Task<string> generateSHAToken()
        {
            try
            {
                MyCredentials cr = new MyCredentials();
                cr.password = Members.Password;
                cr.username = Members.CodiceCliente;
                cr.source = "Mobile";
                cr.contentType = "application/json";
                Stream targetStream = new MemoryStream();
                var itemCrediential = System.Text.Encoding.UTF8.GetBytes(Newtonsoft.Json.JsonConvert.SerializeObject(cr));
                targetStream = new MemoryStream(itemCrediential);
                string newToken = await WebServices.generateToken(Helpers.Settings.UsernameSettings, Helpers.Settings.PasswordSettings, targetStream);
                AccessCredentialManager.accessTokemManager(newToken, true);
                return "OK";
            }
            catch
            {
                return "Generic error";
            }
        }

        /// <summary>
        /// Passing null and false to the manager reads the token last stored by generateSHAToken.
        /// </summary>
        private string RetriveLastToken()
        {
            return AccessCredentialManager.accessTokemManager(null, false);
        }
        #endregion

        #region method for repailing profile section with warning if incompleted
        // method for retriving member information
        private async Task<string> RetriveMemberInformationData()
        {
            try
            {
                var azione = await Task.Run(async () =>
                {
                    await WebServices.GenericRetriveMemberInformationWebApi(
                        Members.CodiceCliente);
                    return await Task.Run(() => Members.bWrongCredential);
                });

                if (azione == false)
                    return "OK";
                else
                {
                    ErrorMessage(Message.AlertUserQuestMessage + ": Suggerimento" + Message.pleaseCheckYourConnection);
                    return "Generic error";
                }

            }
            catch
            {
                return "Generic error";
            }
        }
        #endregion

        #region Error Message method
        /// <summary>
        /// This puts the page in a blocked state: the banner is hidden, the message is shown, and
        /// the whole layout is semi-transparent and ignores input. OnShowSetting and OnShowInfo
        /// restore it. The friend-list timer is stopped here.
        /// </summary>
        public void ErrorMessage(string message)
        {
            testAlertLbl.Text = message;
            timerRetriveFriendList.Stop();
            imageBanner.IsVisible = false;
            testAlertLbl.IsVisible = true;
            myConnectionList.IsVisible = false;
            noFriendList.IsVisible = false;
            noConnectivity.IsVisible = true;
            myConnectionList.HeightRequest = 0;
            search.IsEnabled = true;
            MasterLayout.InputTransparent = true;
            MasterLayout.Opacity = 0.4;
        }
        #endregion

        #region Overriding OnDisappearing and OnAppearing Page
        // back
        protected override void OnDisappearing()
        {
            RemoveListManageConnection();
        }

        /// <summary>
        /// The profile is set up before the connectivity check, so stored data still shows when
        /// offline. The search and image handlers and the image loading happen only when connected.
        /// </summary>
        protected override void OnAppearing()
        {
            RemoveListManageConnection();

            // setting for refreshing rootPage view
            contentAppearing?.Invoke();

            // bluetooth check
            Constants.IsBluetoothConnected = true;

            // Due to new rule if the connectivity is missing -> "SearchNameBtn" (user list connection) button and "Profile image" user will be unusable and width will be set on "default" and the tapp will exibit the message of warning. Soon as possibile after image will upload
            SetIncompliteViewProfile(Members.DataConnessione);

            // Set up Profile section on Profilepage
            SetupProfilePage();

            // check internet connection - that's one that manages all work
            if (!CrossConnectivity.Current.IsConnected)
            {
                ErrorMessage(Message.ConnectivityErrorMessage);
                return;
            }
            else
            {
                // initiation click events
                searchClickEvent();
                SendImageStoreClickEvent();
                LoadUrlImage();
            }
        }

        #region click events
        private void searchClickEvent()
        {
            search.Completed += (s, e) => OnSearchNameClicked(s, e);
            // The value is divided by 255 because Xamarin.Forms Color takes each component in the
            // 0–1 range.
            indicatorSearchBar.Color = new Color(Constants.getGreenUIcolor()/255, Constants.getGreenUIcolor() / 255, Constants.getGreenUIcolor() / 255);
        }
        #endregion
        #endregion

        #region layout
        /// <summary>
        /// The page is built in code rather than XAML. Every field used by the handlers is assigned
        /// here, so a field left unassigned fails with a null reference on first use. The Facebook
        /// menu starts visible and the standard 2x2 menu of 110-unit cells starts hidden.
        /// </summary>
        private void InitializeComponent()
        {
            Color green = Color.FromRgb(52, 152, 0);
            Color blue = Color.FromRgb(0, 52, 102);
            double smallFont = Device.GetNamedSize(NamedSize.Small, typeof(Label));

            Icon = "profile_white.png";
            Title = "Profilo";
            BackgroundColor = Color.White;

            // banner
            imageBanner = new Image { Aspect = Aspect.AspectFit };
            var bannerTap = new TapGestureRecognizer();
            bannerTap.Tapped += TapGestureRecognizer_Tapped;
            imageBanner.GestureRecognizers.Add(bannerTap);
            var bannerLayout = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                Spacing = 0
            };
            bannerLayout.Children.Add(imageBanner);

            var separatorLayout = new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                BackgroundColor = green
            };

            // alert message
            testAlertLbl = new Label
            {
                IsVisible = false,
                FontSize = 14,
                FontAttributes = FontAttributes.Bold,
                TextColor = Color.White
            };
            var alertLayout = new StackLayout
            {
                Margin = new Thickness(0, 10, 0, 10),
                VerticalOptions = LayoutOptions.CenterAndExpand,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                BackgroundColor = green
            };
            alertLayout.Children.Add(testAlertLbl);

            // title
            var titleText = new FormattedString();
            titleText.Spans.Add(new Span { ForegroundColor = blue, Text = "Il tuo " });
            titleText.Spans.Add(new Span { FontSize = 22, FontAttributes = FontAttributes.Bold, ForegroundColor = green, Text = "Profilo" });
            var titleLabel = new Label
            {
                FontSize = 22,
                HorizontalTextAlignment = TextAlignment.Center,
                FormattedText = titleText
            };
            var titleLayout = new StackLayout
            {
                VerticalOptions = LayoutOptions.Fill,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                Orientation = StackOrientation.Horizontal,
                Margin = new Thickness(0, 10, 0, 10)
            };
            titleLayout.Children.Add(titleLabel);

            // profile photo
            ProfileImage = new CircleImg
            {
                Aspect = Aspect.AspectFill,
                VerticalOptions = LayoutOptions.Center,
                MinimumHeightRequest = 60,
                MinimumWidthRequest = 60,
                HeightRequest = 100,
                WidthRequest = 100
            };
            ProfileImage.ClipType = ClipType.Circle;

            var circleLayout = new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Spacing = 0,
                Margin = new Thickness(0),
                Padding = new Thickness(0)
            };
            circleLayout.Children.Add(new Image { Aspect = Aspect.AspectFit, HeightRequest = 30, WidthRequest = 30, Source = "circle.png" });

            var plusLayout = new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Spacing = 0,
                Margin = new Thickness(0),
                Padding = new Thickness(0)
            };
            plusLayout.Children.Add(new Label
            {
                TextColor = Color.White,
                Text = "+",
                FontSize = 12,
                Margin = new Thickness(0),
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand
            });

            var photoGrid = new Grid { RowSpacing = 5, ColumnSpacing = 5, Margin = new Thickness(0) };
            photoGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
            photoGrid.RowDefinitions.Add(new RowDefinition { Height = 30 });
            photoGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            photoGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = 30 });
            var photoTap = new TapGestureRecognizer();
            photoTap.Tapped += OnSendImageUserClicked;
            photoGrid.GestureRecognizers.Add(photoTap);
            photoGrid.Children.Add(ProfileImage, 0, 2, 0, 2);
            photoGrid.Children.Add(circleLayout, 1, 1);
            photoGrid.Children.Add(plusLayout, 1, 1);

            var photoLayout = new StackLayout
            {
                HorizontalOptions = LayoutOptions.StartAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Margin = new Thickness(20, 5, 5, 5)
            };
            photoLayout.Children.Add(photoGrid);

            // user information
            nameLastnameLabel = new Label
            {
                Text = "default",
                FontSize = 14,
                TextColor = blue,
                Margin = new Thickness(0),
                VerticalTextAlignment = TextAlignment.Center
            };
            NicknameLabel = new Label
            {
                FontSize = 14,
                TextColor = blue,
                Margin = new Thickness(0),
                VerticalTextAlignment = TextAlignment.Center
            };
            ProflidiGuida = new Label
            {
                Text = "default",
                FontSize = 14,
                TextColor = blue,
                Margin = new Thickness(0),
                VerticalTextAlignment = TextAlignment.Center
            };

            codeLabel = new Label
            {
                Text = "default",
                FontSize = 14,
                TextColor = green,
                FontAttributes = FontAttributes.Bold,
                Margin = new Thickness(0),
                VerticalTextAlignment = TextAlignment.Center
            };
            var codeTap = new TapGestureRecognizer { NumberOfTapsRequired = 1 };
            codeTap.Tapped += OnShowCode;
            codeLabel.GestureRecognizers.Add(codeTap);

            InfoImage = new Image
            {
                HeightRequest = 30,
                WidthRequest = 30,
                Margin = new Thickness(10, 0, 0, 0),
                Aspect = Aspect.AspectFit,
                VerticalOptions = LayoutOptions.Start,
                Source = "shareicon.png"
            };
            var infoTap = new TapGestureRecognizer();
            infoTap.Tapped += OnShowInfo;
            InfoImage.GestureRecognizers.Add(infoTap);

            var codeLayout = new StackLayout
            {
                VerticalOptions = LayoutOptions.EndAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Orientation = StackOrientation.Horizontal,
                Spacing = 0
            };
            codeLayout.Children.Add(codeLabel);
            codeLayout.Children.Add(InfoImage);

            var userInfoLayout = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Margin = new Thickness(5, 5, 5, 5)
            };
            userInfoLayout.Children.Add(nameLastnameLabel);
            userInfoLayout.Children.Add(NicknameLabel);
            userInfoLayout.Children.Add(ProflidiGuida);
            userInfoLayout.Children.Add(codeLayout);

            var userInfoContainer = new StackLayout
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            userInfoContainer.Children.Add(userInfoLayout);

            var profileGrid = new Grid { RowSpacing = 5, ColumnSpacing = 5, Margin = new Thickness(0) };
            profileGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
            profileGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            profileGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            profileGrid.Children.Add(photoLayout, 0, 0);
            profileGrid.Children.Add(userInfoContainer, 1, 0);

            var profileLayout = new StackLayout
            {
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                Orientation = StackOrientation.Horizontal
            };
            profileLayout.Children.Add(profileGrid);

            // facebook menu
            var modifyProfileFBImage = new Image
            {
                Aspect = Aspect.AspectFit,
                HeightRequest = 50,
                MinimumHeightRequest = 30,
                WidthRequest = 50,
                MinimumWidthRequest = 30,
                Source = "profilo.png"
            };
            var modifyProfileFBTap = new TapGestureRecognizer();
            modifyProfileFBTap.Tapped += OnModifyProfileClicked;
            modifyProfileFBImage.GestureRecognizers.Add(modifyProfileFBTap);

            lblModifyProfileFB = new Label
            {
                Text = "Profilo",
                FontSize = smallFont,
                TextColor = Color.Black,
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center
            };
            IncompliteProfileFB = new Image
            {
                Aspect = Aspect.AspectFit,
                HeightRequest = 10,
                WidthRequest = 10,
                IsVisible = false,
                Margin = new Thickness(2, 0, 2, 0),
                Source = "redCircle.png"
            };
            var modifyProfileFBLabelLayout = new StackLayout
            {
                HorizontalOptions = LayoutOptions.Center,
                Spacing = 0,
                Margin = new Thickness(0, 3, 0, 3),
                Orientation = StackOrientation.Horizontal
            };
            modifyProfileFBLabelLayout.Children.Add(lblModifyProfileFB);
            modifyProfileFBLabelLayout.Children.Add(IncompliteProfileFB);

            var modifyProfileFBLayout = new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Spacing = 0,
                Margin = new Thickness(5, 0, 5, 0)
            };
            modifyProfileFBLayout.Children.Add(modifyProfileFBImage);
            modifyProfileFBLayout.Children.Add(modifyProfileFBLabelLayout);

            var settingFBImage = new Image
            {
                Aspect = Aspect.AspectFit,
                HeightRequest = 50,
                MinimumHeightRequest = 30,
                WidthRequest = 50,
                MinimumWidthRequest = 30,
                Source = "impostazioni.png"
            };
            var settingFBTap = new TapGestureRecognizer();
            settingFBTap.Tapped += OnShowSetting;
            settingFBImage.GestureRecognizers.Add(settingFBTap);

            SettingLblFB = new Label
            {
                Text = "Impostazioni",
                FontSize = smallFont,
                TextColor = Color.Black,
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center
            };
            var settingFBLabelLayout = new StackLayout
            {
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Spacing = 0,
                Margin = new Thickness(0, 3, 0, 3)
            };
            settingFBLabelLayout.Children.Add(SettingLblFB);

            var settingFBLayout = new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Spacing = 0,
                Margin = new Thickness(5, 0, 5, 0)
            };
            settingFBLayout.Children.Add(settingFBImage);
            settingFBLayout.Children.Add(settingFBLabelLayout);

            var logoutFBImage = new Image
            {
                Aspect = Aspect.AspectFit,
                HeightRequest = 50,
                MinimumHeightRequest = 30,
                WidthRequest = 50,
                MinimumWidthRequest = 30,
                Source = "logout.png"
            };
            var logoutFBTap = new TapGestureRecognizer();
            logoutFBTap.Tapped += OnLogoutClicked;
            logoutFBImage.GestureRecognizers.Add(logoutFBTap);

            LogOutLblFB = new Label
            {
                Text = "Log Out",
                FontSize = smallFont,
                TextColor = Color.Black,
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center
            };
            var logoutFBLabelLayout = new StackLayout
            {
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Spacing = 0,
                Margin = new Thickness(0, 3, 0, 3)
            };
            logoutFBLabelLayout.Children.Add(LogOutLblFB);

            var logoutFBLayout = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Spacing = 0,
                Margin = new Thickness(5, 0, 5, 0)
            };
            logoutFBLayout.Children.Add(logoutFBImage);
            logoutFBLayout.Children.Add(logoutFBLabelLayout);

            FBMenu = new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                IsVisible = true,
                Margin = new Thickness(0),
                Orientation = StackOrientation.Horizontal
            };
            FBMenu.Children.Add(modifyProfileFBLayout);
            FBMenu.Children.Add(settingFBLayout);
            FBMenu.Children.Add(logoutFBLayout);

            // standard menu
            var modifyProfileImage = new Image
            {
                Aspect = Aspect.AspectFit,
                HeightRequest = 50,
                MinimumHeightRequest = 30,
                WidthRequest = 50,
                MinimumWidthRequest = 30,
                Source = "profilo.png"
            };
            var modifyProfileTap = new TapGestureRecognizer();
            modifyProfileTap.Tapped += OnModifyProfileClicked;
            modifyProfileImage.GestureRecognizers.Add(modifyProfileTap);

            lblModifyProfile = new Label
            {
                Text = "Profilo",
                FontSize = smallFont,
                TextColor = Color.Black,
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center
            };
            IncompliteProfile = new Image
            {
                Aspect = Aspect.AspectFit,
                HeightRequest = 10,
                WidthRequest = 10,
                IsVisible = false,
                Source = "redCircle.png"
            };
            var modifyProfileLabelLayout = new StackLayout
            {
                HorizontalOptions = LayoutOptions.Center,
                Spacing = 0,
                Margin = new Thickness(0, 3, 0, 3),
                Orientation = StackOrientation.Horizontal
            };
            modifyProfileLabelLayout.Children.Add(lblModifyProfile);
            modifyProfileLabelLayout.Children.Add(IncompliteProfile);

            var modifyProfileLayout = new StackLayout
            {
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Spacing = 0
            };
            modifyProfileLayout.Children.Add(modifyProfileImage);
            modifyProfileLayout.Children.Add(modifyProfileLabelLayout);

            var settingImage = new Image
            {
                Aspect = Aspect.AspectFit,
                HeightRequest = 50,
                MinimumHeightRequest = 30,
                WidthRequest = 50,
                MinimumWidthRequest = 30,
                Source = "impostazioni.png"
            };
            var settingTap = new TapGestureRecognizer();
            settingTap.Tapped += OnShowSetting;
            settingImage.GestureRecognizers.Add(settingTap);

            SettingLbl = new Label
            {
                Text = "Impostazioni",
                FontSize = smallFont,
                TextColor = Color.Black,
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center
            };
            var settingLabelLayout = new StackLayout
            {
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Spacing = 0,
                Margin = new Thickness(0, 3, 0, 3)
            };
            settingLabelLayout.Children.Add(SettingLbl);

            var settingLayout = new StackLayout
            {
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Spacing = 0
            };
            settingLayout.Children.Add(settingImage);
            settingLayout.Children.Add(settingLabelLayout);

            var passwordImage = new Image
            {
                Aspect = Aspect.AspectFit,
                HeightRequest = 50,
                MinimumHeightRequest = 30,
                WidthRequest = 50,
                MinimumWidthRequest = 30,
                Source = "password.png"
            };
            var passwordTap = new TapGestureRecognizer();
            passwordTap.Tapped += OnChangePasswordClicked;
            passwordImage.GestureRecognizers.Add(passwordTap);

            lbPasswordChange = new Label
            {
                Text = "Password",
                FontSize = smallFont,
                TextColor = Color.Black,
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center
            };
            var passwordLabelLayout = new StackLayout
            {
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Spacing = 0,
                Margin = new Thickness(0, 3, 0, 3)
            };
            passwordLabelLayout.Children.Add(lbPasswordChange);

            PasswordLbl = new StackLayout
            {
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Spacing = 0
            };
            PasswordLbl.Children.Add(passwordImage);
            PasswordLbl.Children.Add(passwordLabelLayout);

            var logoutImage = new Image
            {
                Aspect = Aspect.AspectFit,
                HeightRequest = 50,
                MinimumHeightRequest = 30,
                WidthRequest = 50,
                MinimumWidthRequest = 30,
                Source = "logout.png"
            };
            var logoutTap = new TapGestureRecognizer();
            logoutTap.Tapped += OnLogoutClicked;
            logoutImage.GestureRecognizers.Add(logoutTap);

            LogOutLbl = new Label
            {
                Text = "Log Out",
                FontSize = smallFont,
                TextColor = Color.Black,
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center
            };
            var logoutLabelLayout = new StackLayout
            {
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Spacing = 0,
                Margin = new Thickness(0, 3, 0, 3)
            };
            logoutLabelLayout.Children.Add(LogOutLbl);

            var logoutLayout = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Spacing = 0
            };
            logoutLayout.Children.Add(logoutImage);
            logoutLayout.Children.Add(logoutLabelLayout);

            Menu = new Grid
            {
                Padding = new Thickness(0),
                RowSpacing = 10,
                ColumnSpacing = 10,
                HorizontalOptions = LayoutOptions.Center,
                IsVisible = false
            };
            Menu.RowDefinitions.Add(new RowDefinition { Height = 110 });
            Menu.RowDefinitions.Add(new RowDefinition { Height = 110 });
            Menu.ColumnDefinitions.Add(new ColumnDefinition { Width = 110 });
            Menu.ColumnDefinitions.Add(new ColumnDefinition { Width = 110 });
            Menu.Children.Add(modifyProfileLayout, 0, 0);
            Menu.Children.Add(settingLayout, 1, 0);
            Menu.Children.Add(PasswordLbl, 0, 1);
            Menu.Children.Add(logoutLayout, 1, 1);

            var menuLayout = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                HorizontalOptions = LayoutOptions.Center,
                Margin = new Thickness(40, 20, 40, 10)
            };
            menuLayout.Children.Add(FBMenu);
            menuLayout.Children.Add(Menu);

            // vehicle and score
            var carLayout = new StackLayout { HorizontalOptions = LayoutOptions.CenterAndExpand };
            carLayout.Children.Add(new Image
            {
                Aspect = Aspect.AspectFit,
                HeightRequest = 70,
                WidthRequest = 70,
                Source = Device.RuntimePlatform == Device.iOS ? "car_blue.png" : "blue_car.png"
            });

            MarcaeModello = new Label
            {
                HorizontalOptions = LayoutOptions.Center,
                Text = "Auto in uso: Marca/Modello",
                TextColor = blue
            };

            var lineLayout = new StackLayout
            {
                HeightRequest = 2,
                WidthRequest = 300,
                BackgroundColor = green,
                HorizontalOptions = LayoutOptions.Center
            };

            var scoreTitleLabel = new Label
            {
                Text = "Punteggio della settimana",
                TextColor = blue,
                FontSize = 14,
                VerticalTextAlignment = TextAlignment.Center
            };
            ScoreLbl = new Label
            {
                TextColor = green,
                FontSize = 22,
                FontAttributes = FontAttributes.Bold,
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalTextAlignment = TextAlignment.Center,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center
            };
            var scoreLayout = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                Margin = new Thickness(0, 5, 0, 15)
            };
            scoreLayout.Children.Add(scoreTitleLabel);
            scoreLayout.Children.Add(ScoreLbl);

            var vehicleLayout = new StackLayout
            {
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Orientation = StackOrientation.Vertical
            };
            vehicleLayout.Children.Add(carLayout);
            vehicleLayout.Children.Add(MarcaeModello);
            vehicleLayout.Children.Add(lineLayout);
            vehicleLayout.Children.Add(scoreLayout);

            var contentLayout = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Spacing = 0
            };
            contentLayout.Children.Add(alertLayout);
            contentLayout.Children.Add(titleLayout);
            contentLayout.Children.Add(profileLayout);
            contentLayout.Children.Add(menuLayout);
            contentLayout.Children.Add(vehicleLayout);

            var headerGrid = new Grid { RowSpacing = 0, ColumnSpacing = 0, Margin = new Thickness(0) };
            headerGrid.RowDefinitions.Add(new RowDefinition { Height = 80 });
            headerGrid.RowDefinitions.Add(new RowDefinition { Height = 1 });
            headerGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(2.2, GridUnitType.Star) });
            headerGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            headerGrid.Children.Add(bannerLayout, 0, 0);
            headerGrid.Children.Add(separatorLayout, 0, 1);
            headerGrid.Children.Add(contentLayout, 0, 2);

            // connections section
            var addConnectionText = new FormattedString();
            addConnectionText.Spans.Add(new Span { Text = "Aggiungi un ", ForegroundColor = Color.White, FontSize = 20 });
            addConnectionText.Spans.Add(new Span { Text = "Collegamento", FontAttributes = FontAttributes.Bold, ForegroundColor = Color.White, FontSize = 20 });
            var addConnectionLabel = new Label
            {
                Text = "Aggiungi un",
                FontSize = 20,
                HorizontalTextAlignment = TextAlignment.Center,
                Margin = new Thickness(0, 7, 0, 7),
                FormattedText = addConnectionText
            };
            var addConnectionLayout = new StackLayout
            {
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                Orientation = StackOrientation.Horizontal
            };
            addConnectionLayout.Children.Add(addConnectionLabel);

            search = new Entry
            {
                Placeholder = "Cerca un amico",
                PlaceholderColor = Color.FromRgb(204, 204, 204),
                FontSize = 14,
                TextColor = Color.White,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                BackgroundColor = Color.Transparent,
                Margin = new Thickness(5, 0, 10, 0)
            };
            SearchNameBtn = new Label
            {
                Text = "  Cerca  ",
                FontSize = 18,
                VerticalOptions = LayoutOptions.FillAndExpand,
                FontAttributes = FontAttributes.Bold,
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalTextAlignment = TextAlignment.Center,
                TextColor = blue,
                Margin = new Thickness(2, 2, 2, 2)
            };
            indicatorSearchBar = new ActivityIndicator
            {
                IsRunning = false,
                HorizontalOptions = LayoutOptions.End,
                Color = Color.DeepSkyBlue,
                WidthRequest = Device.RuntimePlatform == Device.iOS ? 70 : 50
            };
            var searchLayout = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Margin = new Thickness(0),
                Spacing = 0
            };
            searchLayout.Children.Add(search);
            searchLayout.Children.Add(SearchNameBtn);
            searchLayout.Children.Add(indicatorSearchBar);

            var searchHeaderLayout = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                BackgroundColor = green
            };
            searchHeaderLayout.Children.Add(addConnectionLayout);
            searchHeaderLayout.Children.Add(searchLayout);

            var searchSeparatorLayout = new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                HeightRequest = 1,
                BackgroundColor = green,
                VerticalOptions = LayoutOptions.FillAndExpand
            };

            var myConnectionsText = new FormattedString();
            myConnectionsText.Spans.Add(new Span { Text = "i tuoi ", FontSize = 20 });
            myConnectionsText.Spans.Add(new Span { Text = "Collegamenti", FontAttributes = FontAttributes.Bold, FontSize = 20 });
            var myConnectionsLabel = new Label
            {
                HorizontalTextAlignment = TextAlignment.Center,
                TextColor = Color.White,
                Margin = new Thickness(0, 7, 0, 7),
                FormattedText = myConnectionsText
            };
            var myConnectionsLayout = new StackLayout
            {
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                Orientation = StackOrientation.Horizontal
            };
            myConnectionsLayout.Children.Add(myConnectionsLabel);

            myConnectionImage = new Image { WidthRequest = 30, HeightRequest = 30, Source = "user_connected.png" };
            myConnLbl = new Label
            {
                Text = "Aggiungi i tuoi amici e collegati con loro!",
                TextColor = Color.White,
                FontSize = 14
            };
            noFriendList = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                Margin = new Thickness(0, 30, 0, 30)
            };
            noFriendList.Children.Add(myConnectionImage);
            noFriendList.Children.Add(myConnLbl);

            errorLbl = new Label
            {
                Text = "Connessione Internet assente!",
                TextColor = Color.White,
                FontSize = 14
            };
            noConnectivity = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                Margin = new Thickness(0, 30, 0, 30)
            };
            noConnectivity.Children.Add(new Image { WidthRequest = 30, HeightRequest = 30, Source = "no_connection_white.png" });
            noConnectivity.Children.Add(errorLbl);

            myConnectionList = new ListView
            {
                RowHeight = 80,
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                HeightRequest = 280,
                BackgroundColor = blue
            };
            var connectionTemplate = new ConnectionTemplate();
            connectionTemplate.root = this;
            myConnectionList.ItemTemplate = new DataTemplate(connectionTemplate.LoadDataTemplate);

            ExpandImg = new Image
            {
                Aspect = Aspect.AspectFit,
                HeightRequest = 30,
                WidthRequest = 30,
                Source = "down_arrow_white.png"
            };
            ExpandListlayout = new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                BackgroundColor = green,
                HeightRequest = 40
            };
            var expandTap = new TapGestureRecognizer();
            expandTap.Tapped += TapGestureListConnection;
            ExpandListlayout.GestureRecognizers.Add(expandTap);
            ExpandListlayout.Children.Add(ExpandImg);

            var connectionListLayout = new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Spacing = 0
            };
            connectionListLayout.Children.Add(noFriendList);
            connectionListLayout.Children.Add(noConnectivity);
            connectionListLayout.Children.Add(myConnectionList);
            connectionListLayout.Children.Add(ExpandListlayout);

            var connectionsLayout = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                BackgroundColor = blue,
                Spacing = 0
            };
            connectionsLayout.Children.Add(searchHeaderLayout);
            connectionsLayout.Children.Add(searchSeparatorLayout);
            connectionsLayout.Children.Add(myConnectionsLayout);
            connectionsLayout.Children.Add(connectionListLayout);

            MasterLayout = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Spacing = 0
            };
            MasterLayout.Children.Add(headerGrid);
            MasterLayout.Children.Add(connectionsLayout);

            var scrollView = new ScrollView
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Content = MasterLayout
            };

            var rootLayout = new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Spacing = 0,
                Margin = new Thickness(0)
            };
            rootLayout.Children.Add(scrollView);

            Content = rootLayout;
        }
        #endregion
    }
}
