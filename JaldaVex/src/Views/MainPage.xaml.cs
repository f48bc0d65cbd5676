/*
 * Drives the home screen: it fills a ranked top-ten list from the GetUserTopTen web service, shows
 * a week-by-week card of the user's position and score, rotates a banner image driven by the
 * shared BannerManager, and shows weekly driving suggestions taken from the current user car. The
 * constructor subscribes to the completion events of the StatisticsCustom and StatisticsLastWeek
 * singletons and starts the top-ten load. OnAppearing then awaits the custom statistics evaluation
 * and switches the statistic and position sections on or off. The banner handler is attached in
 * OnAppearing and detached in OnDisappearing. IndexPosition is the shared cursor that CreateGrid
 * and the two arrow handlers read and move over the position and score lists.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using JaldaVex.Helpers;
using JaldaVex.Models;
using JaldaVex.Models.Charts;
using static JaldaVex.Models.UserTopTenClient;
using JaldaVex.Services;
using JaldaVex.ViewModel;
using JaldaVex.Views;
using JaldaVex.Views.popup;
using Newtonsoft.Json;
using Plugin.Connectivity;
using Plugin.FacebookClient;
using Plugin.Geolocator;
using Plugin.Geolocator.Abstractions;
using Plugin.Permissions;
using Plugin.Permissions.Abstractions;
using Rg.Plugins.Popup.Extensions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;


namespace JaldaVex.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MainPage : ContentPage
    {
        private double WidthLayout;
        /// <summary>
        /// Holds the last deserialized top-ten list; it stays null until a load succeeds with a
        /// non-null payload.
        /// </summary>
        private UserTopTenClientList topten = null;
        StackLayout btnExpandFirstGridStack = new StackLayout();
        private string allUser = null;
        // Custom Grid Method
        Grid firstGrid = new Grid();
        private bool firstGridIsOpen = false;
        /// <summary>
        /// Both chart lists are filled from ViewModelDataChart in showStatistics and indexed with
        /// the same IndexPosition, so entry i of each list is read as the same week.
        /// </summary>
        private List<DataChartTimeScore> timeScoreStatisticsList = new List<DataChartTimeScore>();
        private List<DataChartTimePosition> timePositionChart = new List<DataChartTimePosition>();
        /// <summary>
        /// Cursor into the two chart lists, starting at 0; the arrow handlers keep it between 0 and
        /// the last index of timePositionChart.
        /// </summary>
        private int IndexPosition = 0;

        public MainPage()
        {
            InitializeComponent();
            // Each row of the ranking list is built by PositionTemplate.LoadDataTemplate.
            PositionListView.ItemTemplate = new DataTemplate(new PositionTemplate().LoadDataTemplate);
            PageHelper.EnsureTopPadding(this);
            if (Xamarin.Forms.Device.RuntimePlatform == Device.iOS)
            {
                Icon = "home_tool.png";

            }

            // The testing banner starts hidden and is shown only when Session.Base_Url equals the
            // test backend address.
            stackAlertLbl.IsVisible = false;
            if (Session.Base_Url.Equals("https://test-backend.example/api/WebServices"))
            {
                testAlertLbl.Text = " TESTING ";
                stackAlertLbl.IsVisible = true;
            }

            // The share button is shown only when a Facebook client exists and is logged in; this
            // is checked once, when the page is built.
            if (CrossFacebookClient.Current != null && CrossFacebookClient.Current.IsLoggedIn)
            {
                facebookShare.IsVisible = true;
            }
            else
            {
                facebookShare.IsVisible = false;
            }


            // These subscriptions let statistics that finish after OnAppearing still refresh the
            // page: custom statistics redraw the card through showStatistics, and last-week
            // statistics call showPosition.
            StatisticsCustom.Instance.OnStatisticsCompleted += StatisticsCustom_OnStatisticsCompleted;
            StatisticsLastWeek.Instance.OnStatisticsCompleted += StatisticsLastWeek_OnStatisticsCompleted;

            // Started without await, so the constructor returns before the ranking arrives;
            // OnLoadTopTenAsync catches and logs its own failures.
            OnLoadTopTenAsync();
            btnSocialChallange.Text = Session.ApplicationParameters["MainPage_TextBtnChallenge"].Value;
            // The button's visibility comes from a server parameter parsed with Convert.ToBoolean,
            // so a value of "True" or "false" decides whether the challenge button appears.
            LayoutBtnSocial.IsVisible = Convert.ToBoolean(Session.ApplicationParameters["MainPage_VisibleButtonPopupChallenge"].Value);

        }

        async void OnSocialClicked(object sender, EventArgs e)
        {
            try
            {
                // A server parameter chooses between the challenge popup and a modal web view; a
                // failure in either is only written to debug output.
                if (Convert.ToBoolean(Session.ApplicationParameters["MainPage_VisiblePopupChallenge"].Value))
                {
                    ChallengePopup challengePopup = new ChallengePopup();
                    await Navigation.PushPopupAsync(challengePopup);
                }
                else
                {
                    await Navigation.PushModalAsync(new WebViewPage());
                }
            }
            catch (Exception ex)
            {
                System.Diagnostics.Debug.WriteLine(ex.ToString());
            }
        }

        /// <summary>
        /// Requests location permission and, when it is granted and geolocation is supported,
        /// available and enabled, initializes the session tracker and starts registration.
        /// Otherwise it shows a NoPermission popup, whose first argument is true for a denied
        /// permission and false for location switched off. Nothing happens when permissions are
        /// unsupported on the platform.
        /// </summary>
        private async void startTrackingIfNotYet()
        {
            if (CrossPermissions.IsSupported)
            {
                // The request task is read through permission.Result below, which waits
                // synchronously for it to finish.
                var permission = CrossPermissions.Current.RequestPermissionsAsync(Permission.Location);

                if (permission.Result.ContainsKey(Permission.Location)
                    && permission.Result[Permission.Location] == PermissionStatus.Granted
                    && CrossGeolocator.IsSupported
                    && CrossGeolocator.Current.IsGeolocationAvailable
                    && CrossGeolocator.Current.IsGeolocationEnabled)
                {
                    Session.Tracker.Initialize();
                    Session.Registration.StartRegistration();
                }
                else
                {
                    // A denied permission is checked first, so it shows the permission popup even
                    // when location is also switched off.
                    if (permission.Result.ContainsKey(Permission.Location)
                    && permission.Result[Permission.Location] != PermissionStatus.Granted)
                    {
                        NoPermission permissionPopup = new NoPermission(true, "Accesso alla posizione negato", "JALDAVEX necessita l'accesso alla tua posizione per comprendere il tuo stile di guida: verifica di aver concesso i permessi");
                        await Navigation.PushPopupAsync(permissionPopup);
                        return;
                    }
                    else if (CrossGeolocator.IsSupported
                    && (!CrossGeolocator.Current.IsGeolocationAvailable
                    || !CrossGeolocator.Current.IsGeolocationEnabled)
                        )
                    {
                        NoPermission locationPopup = new NoPermission(false, "Posizione disabilitata", "JALDAVEX necessita l'accesso alla tua posizione per comprendere il tuo stile di guida: verifica che la posizione sia attiva sul tuo telefono");
                        await Navigation.PushPopupAsync(locationPopup);
                        return;
                    }

                }
            }
        }

        private void Banner_OnBannerChanged(object sender, BannerEventArgs e)
        {
            updateBanner(e.CurrentPosition);
        }

        /// <summary>
        /// The update is posted to the main thread because it changes a view. Source is cleared
        /// twice before the new resource is set; an out-of-range position or a failed load is
        /// caught and written to debug output.
        /// </summary>
        private void updateBanner(int position)
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                try
                {
                    imageBanner.Source = null;
                    imageBanner.Source = string.Empty;
                    imageBanner.Source = ImageSource.FromResource(BannerManager.Instance.Banners[position].ImageUrl);

                }
                catch (Exception e)
                {
                    System.Diagnostics.Debug.WriteLine(e);
                }
            });
        }

        private void StatisticsCustom_OnStatisticsCompleted(object sender, EventArgs e)
        {

            showStatistics();
        }

        private void StatisticsLastWeek_OnStatisticsCompleted(object sender, EventArgs e)
        {
            showPosition();
        }

        /// <summary>
        /// Only checks preconditions: a logged-in user whose chart card is hidden gets a toast
        /// saying results are not yet available, a user who is not logged in gets a toast asking to
        /// sign in with Facebook, and any exception shows a generic error toast.
        /// </summary>
        async void FacebookShareClicked(object sender, EventArgs e)
        {
            try
            {
                if (CrossFacebookClient.Current != null && CrossFacebookClient.Current.IsLoggedIn)
                {
                    if (!positionChartAvailable.IsVisible)
                    {
                        DependencyService.Get<IGetToast>().GetToast("I tuoi risultati non sono ancora disponibili, riprova tra qualche giorno.", "", true);

                        return;
                    }
                }
                else
                {
                    DependencyService.Get<IGetToast>().GetToast("Entra con Facebook per condividere i tuoi risultati!", "", false);

                    return;
                }
            }
            catch
            {
                DependencyService.Get<IGetToast>().GetToast("Si è verificato un errore, riprova tra qualche istante", "", false);

                return;
            }
        }

        /// <summary>
        /// The call is skipped only when the connectivity plugin is supported and reports no
        /// connection; if the plugin is unsupported the request is tried anyway. A failed status or
        /// a null payload leaves the list and its views unchanged.
        /// </summary>
        private async Task OnLoadTopTenAsync()
        {
            if (!CrossConnectivity.IsSupported || CrossConnectivity.Current.IsConnected)
            {
                try
                {
                    var resultTopTen = await ServiceClient.GetData(Session.AUTH_TOKEN, "GetUserTopTen", null, "sParamsIn");

                    if (resultTopTen.Status && resultTopTen.Object != null)
                    {
                        // The payload's ToString text is parsed as JSON into the list type.
                        topten = JsonConvert.DeserializeObject<UserTopTenClientList>(resultTopTen.Object.ToString());

                        if (topten != null)
                        {
                            // An empty ranking shows the placeholder instead of the list and hides
                            // the expand arrow.
                            if (topten.ListItems.Count == 0)
                            {
                                ExpandListImage.IsVisible = false;
                                NoPositionListView.IsVisible = true;
                                PositionListView.IsVisible = false;
                            }
                            else
                            {

                                NoPositionListView.IsVisible = false;
                                ExpandListImage.IsVisible = true;
                                PositionListView.IsVisible = true;

                                // Rank comes from list order: the item at index i gets Position i
                                // + 1, so the service's order is the ranking. The connected user's
                                // row gets the gold circle, for example third in the list shows
                                // Position 3 with circle_gold.png, while every other row is blue.
                                for (int i = 0; i < topten.ListItems.Count; i++)
                                {
                                    if (topten.ListItems[i].Id == Session.ConnectedUser.Id)
                                    {
                                        topten.ListItems[i].ImgCircle = "circle_gold.png";
                                    }
                                    else
                                    {
                                        topten.ListItems[i].ImgCircle = "circle_blue.png";
                                    }
                                    topten.ListItems[i].Position = i + 1;
                                }
                                PositionListView.ItemsSource = topten.ListItems;
                            }


                        }
                    }
                }
                catch (Exception ex)
                {
                    // On failure the views keep whatever state they had before the call.
                    JaldaVex.Services.Logger.INSTANCE.Log("Recupero Top Ten User fallito", ex, GetType().FullName, "OnLoadTopTenAsync");

                }
            }

        }

        private void hideStatistics()
        {
            positionChartAvailable.IsVisible = false;
            positionChartNotAvailable.IsVisible = true;
        }





        /// <summary>
        /// Copies the chart lists from the ViewModelDataChart singleton and redraws the card, but
        /// only when StatisticsCustom reports availability; it is called both from OnAppearing and
        /// from the completion event.
        /// </summary>
        private void showStatistics()
        {
            try
            {
                if (StatisticsCustom.Instance.IsAvaliable)
                {
                    timePositionChart = ViewModelDataChart.Instance.TimePositionStatisticsList;
                    timeScoreStatisticsList = ViewModelDataChart.Instance.TimeScoreStatisticsList;
                    CreateGrid(timePositionChart, timeScoreStatisticsList);

                }
            }
            catch (Exception ex)
            {
                JaldaVex.Services.Logger.INSTANCE.Log("showStatistics", ex, GetType().FullName, "showStatistics");
            }
        }

        private void CreateGrid(List<DataChartTimePosition> timePositionChartTemp, List<DataChartTimeScore> timeScoreStatisticsListTemp)
        {
            // ElementAtOrDefault with a new default entry as fallback keeps an empty list or an
            // out-of-range IndexPosition from throwing; the labels then show the default values.
            // N0 gives group separators and no decimals, for example 12345 shows as 12,345 in an
            // English culture.
            labelPosition.Text = (timePositionChartTemp.ElementAtOrDefault(IndexPosition) ?? new DataChartTimePosition()).Position.ToString("N0");

            labelPoints.Text = (timeScoreStatisticsListTemp.ElementAtOrDefault(IndexPosition) ?? new DataChartTimeScore()).Score.ToString("N0");

            labelWeeks.Text = "Settimana: " + (timePositionChartTemp.ElementAtOrDefault(IndexPosition) ?? new DataChartTimePosition()).Date.ToString();

            // The thumb compares the current entry with the next one: positions [3, 5] at index 0
            // give 3 <= 5 and a thumbs up, while [5, 3] give a thumbs down. At the last index
            // there is no next entry, so the thumb and the right arrow are hidden.
            if (IndexPosition < timePositionChartTemp.Count - 1)
            {
                if (timePositionChartTemp[IndexPosition].Position <= timePositionChartTemp[IndexPosition + 1].Position)
                {
                    imageThumbs.Source = "thumbs_up.png";
                    imageThumbs.IsVisible = true;
                }
                else
                {
                    imageThumbs.Source = "thumbs_down.png";
                    imageThumbs.IsVisible = true;
                }
                imageRightArrowPosition.IsVisible = true;
            }
            else
            {
                imageRightArrowPosition.IsVisible = false;
                imageThumbs.IsVisible = false;
                imageThumbs.Source = string.Empty;
            }

            // The card is made visible even when both lists are empty, in which case it shows only
            // default values.
            positionChartAvailable.IsVisible = true;

        }
        /// <summary>
        /// Builds a padded container that fills its space and uses the given background color.
        /// </summary>
        StackLayout CreateStackLayoutGrid(Color backgroundColor)
        {
            var gridStackLayout = new StackLayout();
            gridStackLayout.HorizontalOptions = LayoutOptions.FillAndExpand;
            gridStackLayout.VerticalOptions = LayoutOptions.FillAndExpand;
            gridStackLayout.Margin = 0d;
            gridStackLayout.Padding = 10d;
            gridStackLayout.Spacing = 0d;
            gridStackLayout.BackgroundColor = backgroundColor;

            return gridStackLayout;
        }
        /// <summary>
        /// Builds a centered, non-wrapping label with the given text, size, color and font
        /// attributes.
        /// </summary>
        Label CreateLabelGrid(string text, int fontSize, Color textColor, FontAttributes font)
        {
            var label = new Label();
            label.HorizontalOptions = LayoutOptions.CenterAndExpand;
            label.HorizontalTextAlignment = TextAlignment.Center;
            label.VerticalOptions = LayoutOptions.CenterAndExpand;
            label.VerticalTextAlignment = TextAlignment.Center;
            label.LineBreakMode = LineBreakMode.NoWrap;
            label.FontSize = fontSize;
            label.Text = text;
            label.TextColor = textColor;
            label.FontAttributes = font;
            return label;
        }

        private async void OnDetailsClicked(object sender, EventArgs e)
        {
            await Navigation.PushModalAsync(new ScreenCover());
        }

        /// <summary>
        /// Runs each time the page is shown, so the banner, statistics and suggestions are
        /// refreshed on every appearance. An exception in any step is logged, and the steps after
        /// it are skipped.
        /// </summary>
        protected override async void OnAppearing()
        {
            try
            {
                base.OnAppearing();
                // Removing the handler before adding it keeps this page instance from being
                // registered twice on the shared BannerManager, which reaches it while it is shown.
                BannerManager.Instance.OnBannerChanged -= Banner_OnBannerChanged;
                BannerManager.Instance.OnBannerChanged += Banner_OnBannerChanged;
                updateBanner(0);

                // The system font scale is rounded to one decimal; above 1.1, for example 1.15
                // rounding to 1.2, the suggestion area and its background are raised to a height
                // of 500.
                double fontsize = Math.Round(DependencyService.Get<IGetFontSize>().IGetFontSize(), 1);

                if (fontsize > 1.1)
                {
                    LayoutSuggestion.HeightRequest = 500;
                    backgroundImage.HeightRequest = 500;
                }

                // Awaited before IsAvaliable is read, so the card reflects the evaluation just
                // made; the last-week check below reads whatever state that singleton already has.
                await StatisticsCustom.Instance.Evaluate();

                if (StatisticsCustom.Instance.IsAvaliable)
                {
                    showStatistics();
                }
                else
                {
                    hideStatistics();
                }

                if (StatisticsLastWeek.Instance.IsAvaliable)
                {
                    showPosition();
                }
                else
                {
                    hidePosition();
                }


                // The suggestion and fuel labels are shown together only when a weekly suggestion
                // exists; the fuel text is shown with it even if that text is empty.
                if (!string.IsNullOrEmpty(Session.CurrentUserCar?.WeeklySuggestion))
                {
                    lbWeeklySuggestion.IsVisible = true;
                    lbWeeklySuggestion.Text = Session.CurrentUserCar?.WeeklySuggestion;
                    lbWeeklyFuel.IsVisible = true;
                    lbWeeklyFuel.Text = Session.CurrentUserCar?.WeeklyFuel;
                }
                else
                {
                    lbWeeklySuggestion.IsVisible = false;
                    lbWeeklyFuel.IsVisible = false;
                }

                // Without a summary, a fixed encouragement text takes the summary's place.
                if (!string.IsNullOrEmpty(Session.CurrentUserCar?.WeeklySummary))
                {
                    WeeklySummaryLbl.Text = Session.CurrentUserCar?.WeeklySummary;
                }
                else
                {
                    WeeklySummaryLbl.Text = "Continua ad usare JALDAVEX e presto riceverai i nostri consigli di guida personalizzati ogni settimana!";
                }

            }
            catch (Exception ex)
            {
                Logger.INSTANCE.Log("OnAppearing", ex, GetType().FullName, "OnAppearing");
            }
        }

        /// <summary>
        /// Detaching here means a page that is no longer shown stops receiving banner changes.
        /// </summary>
        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            BannerManager.Instance.OnBannerChanged -= Banner_OnBannerChanged;
        }

        /// <summary>
        /// Hides the position frame and its flag and shows the no-position text instead.
        /// </summary>
        private void hidePosition()
        {
            yesPositionFrame.IsVisible = false;
            noPositionLbl.IsVisible = true;
            PositionFlagLbl.IsVisible = false;
        }

        /// <summary>
        /// Toggles the ranking list between a collapsed height of 220 and an expanded height of
        /// 640. The tapped StackLayout's first child must contain an Image named ExpandImg. Any
        /// height other than exactly 220 counts as expanded and collapses to 220; on iOS, expanding
        /// also reloads the ranking before the arrow flips.
        /// </summary>
        async void TapGestureListPosition(object o, EventArgs te)
        {
            try
            {
                var layout = (StackLayout)o;
                var img = layout.Children.First().FindByName<Image>("ExpandImg");

                if (PositionListView.HeightRequest == 220)
                {
                    PositionListView.HeightRequest = 640;
                    if (Device.RuntimePlatform == Device.iOS)
                    {
                        await OnLoadTopTenAsync();
                    }
                    img.Source = "up_arrow_white.png";
                }
                else
                {
                    PositionListView.HeightRequest = 220;
                    img.Source = "down_arrow_white.png";

                }
            }
            catch (Exception ex)
            {
                JaldaVex.Services.Logger.INSTANCE.Log("TapGestureListPosition", ex, GetType().FullName, "TapGestureListPosition");
            }

        }



        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);
            // Copies the requested width of btnExpandFirstGridStack on each layout pass.
            WidthLayout = btnExpandFirstGridStack.WidthRequest;
        }

        /// <summary>
        /// Opens the redirect address of the banner at BannerManager's current position.
        /// </summary>
        private void TapGestureRecognizer_Tapped(object sender, EventArgs e)
        {
            Device.OpenUri(new Uri(BannerManager.Instance.Banners[BannerManager.Instance.CurrentPosition].RedirectToUrL));
        }

        /// <summary>
        /// Moves one week back and redraws the card. CreateGrid shows the right arrow whenever a
        /// next entry exists, and the left arrow is hidden once index 0 is reached.
        /// </summary>
        private void OnPrevPositionTapped(object sender, EventArgs e)
        {
            if (IndexPosition > 0)
            {
                IndexPosition--;
                CreateGrid(timePositionChart, timeScoreStatisticsList);

                imageRightArrowPosition.IsVisible = true;
                if (IndexPosition == 0)
                    imageLeftArrowPosition.IsVisible = false;
                else
                    imageLeftArrowPosition.IsVisible = true;
            }
        }

        /// <summary>
        /// Moves one week forward, the mirror of OnPrevPositionTapped. For example, with 4 entries
        /// the index moves from 2 to 3 and the right arrow hides because 3 is the last index.
        /// </summary>
        private void OnNextPositionTapped(object sender, EventArgs e)
        {
            if (IndexPosition < timePositionChart.Count - 1)
            {
                IndexPosition++;
                CreateGrid(timePositionChart, timeScoreStatisticsList);

                imageLeftArrowPosition.IsVisible = true;
                if (IndexPosition == timePositionChart.Count - 1)
                    imageRightArrowPosition.IsVisible = false;
                else
                    imageRightArrowPosition.IsVisible = true;
            }
        }
    }
}
