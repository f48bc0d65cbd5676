/*
 * Builds the profile page entirely in code: a banner, the user's photo and details, two menus, the
 * vehicle and weekly score, and a friend search above the connections list, all inside one scroll
 * view holding MasterLayout. Taps go to handlers defined elsewhere in this partial class. The
 * fields keep the controls those handlers later fill, show or hide. ErrorMessage switches the page
 * to a faded error state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Plugin.FacebookClient.Abstractions;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Newtonsoft.Json.Linq;
using Plugin.Connectivity;
using System.IO;
using System.Threading.Tasks;
using System.Security.Cryptography;
using System.Text;
using Plugin.LocalNotifications;
using Plugin.LocalNotifications.Abstractions;
using JaldaVex.CustomRenderer;

namespace JaldaVex.Views
{
    public partial class ProfilePage : ContentPage
    {
        System.Timers.Timer timerRetriveFriendList;

        private StackLayout MasterLayout;
        private Image imageBanner;
        private Label testAlertLbl;
        private CircleImg ProfileImage;
        private Label nameLastnameLabel;
        private Label NicknameLabel;
        private Label ProflidiGuida;
        private Label codeLabel;
        private Image InfoImage;
        /// <summary>
        /// FBMenu starts visible, while Menu, a 2x2 grid that adds a password item, starts hidden.
        /// </summary>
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
        /// <summary>
        /// Rows are built by ConnectionTemplate, which is given a reference to this page.
        /// </summary>
        private ListView myConnectionList;
        private StackLayout ExpandListlayout;
        private Image ExpandImg;

        #region Error Message method
        /// <summary>
        /// Shows the message in the alert bar and stops the timer. Hides the connection list and
        /// zeroes its height so it takes no space, then fades MasterLayout to 40% opacity and makes
        /// it ignore input.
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

        #region layout
        /// <summary>
        /// Builds each control, adds it to its container, and sets Content last. ErrorMessage needs
        /// the fields assigned here, so this must run before it.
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
