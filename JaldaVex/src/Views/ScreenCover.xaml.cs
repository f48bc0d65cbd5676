/*
 * Keeps a full-screen cover over the app while driving and lets the user switch between driver and
 * passenger mode by swiping. A left or right swipe on SwipeLayout opens a CheckStatusDriver popup,
 * but the mode itself changes only in the "MESSAGING_CENTER_SWIPE_EVENT" handler. That handler
 * slides the Filter overlay in or out, updates the labels and the arrow image, sets
 * Session.DriverMode and starts Session.Tracker. The swipeleft and swiperight flags decide which
 * swipe opens a popup and which message value is acted on. While the page is shown, tracker state
 * changes show or hide DangerLayout, and banner changes may call NoRegistration once if the last
 * known position is too old.
 */
using JaldaVex.Extensions;
using JaldaVex.Helpers;
using JaldaVex.Services;
using JaldaVex.Views.popup;
using Rg.Plugins.Popup.Extensions;
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace JaldaVex.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ScreenCover : ContentPage, ISwipeCallBack
    {
        /// <summary>
        /// Makes Banner_OnBannerChanged call NoRegistration at most once per appearance, since
        /// OnAppearing resets it to false.
        /// </summary>
        private bool enter = false;
        /// <summary>
        /// The page starts in the driver state, so only a left swipe, the one towards passenger
        /// mode, opens a popup.
        /// </summary>
        private bool swipeleft = true;
        private bool swiperight = false;
        /// <summary>
        /// On the first switch to passenger after each appearance, Filter is moved off-screen to
        /// the right before it slides back in.
        /// </summary>
        private bool firsttime = true;
        private bool check = false;

        public ScreenCover()
        {
            InitializeComponent();
            PageHelper.EnsureTopPadding(this);

            try
            {
                SwipeListener recognizer;
                // The page is passed as the ISwipeCallBack for swipes on SwipeLayout.
                recognizer = new SwipeListener(SwipeLayout, this);

                //evento che risponde all' avvenuto cambio di stato di guida (passeggero o guidatore)
                MessagingCenter.Subscribe<object, bool>(this, "MESSAGING_CENTER_SWIPE_EVENT", async (sender, ispassenger) => 
                {
                    if (ispassenger)
                    {
                        await Navigation.PopAllPopupAsync();
                        swiperight = true;
                        // This branch runs only from the driver state, so a repeated passenger
                        // message just closes popups and sets swiperight.
                        if (swipeleft)
                        {
                            if (firsttime)
                            {
                                // For example, on a 400-unit-wide page Filter jumps to X=400 over
                                // 300 ms and then slides to 0, so it enters from the right edge.
                                await Filter.TranslateTo(this.Width, 0, 300, Easing.Linear);
                                firsttime = false;
                            }

                            Filter.IsVisible = true;
                            await Filter.TranslateTo(0, 0, 300, Easing.Linear);
                            DriverLbl.Text = "Passeggero";
                            Session.DriverMode = DrivingMode.Passenger;
                            Session.Tracker.Start();
                            SwipeLbl.Text = "Scorri a destra se sei il guidatore";
                            if (Device.RuntimePlatform == "Android")
                            {
                                ArrowSwipeImg.Source = "swipeIconLeft.png";
                            }
                            else
                            {
                                ArrowSwipeImg.Source = "swipeIconLeft.png";
                            }
                            // Left swipes are now ignored until a driver message sets swipeleft
                            // again.
                            swipeleft = false;
                        }
                        
                    }
                    else
                    {
                        await Navigation.PopAllPopupAsync();
                        swipeleft = true;
                        if (swiperight)
                        {
                            // Filter slides out to the page width before it is hidden, which
                            // reverses the passenger animation.
                            await Filter.TranslateTo(this.Width, 0, 300, Easing.Linear);
                            Filter.IsVisible = false;
                            DriverLbl.Text = "Guidatore";
                            Session.DriverMode = DrivingMode.Driver;
                            Session.Tracker.Start();
                            SwipeLbl.Text = "Scorri a sinistra se sei un passeggero";
                            if (Device.RuntimePlatform == "Android")
                            {
                                ArrowSwipeImg.Source = "swipeIconRight.png";
                            }
                            else
                            {
                                ArrowSwipeImg.Source = "swipeIconRight.png";
                            }
                            swiperight = false;
                        }

                    }


                });
            }
            catch (System.Exception ex)
            {
                Logger.INSTANCE.Log("ScreenCover", ex, "JaldaVex.ScreenCover", "Costructor");
            }
        }
        /// <summary>
        /// Both branches post the layout change through Device.BeginInvokeOnMainThread, so the
        /// overlay is updated on the main thread whichever thread raises the event.
        /// </summary>
        void Tracker_OnChangedState(object sender, TrackerEventArgs e)
        {
            try
            {
                if (e.IsDangerous)
                {
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        setLayoutToDangerous();
                    });
                }
                else
                {
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        setLayoutToNormal();
                    });
                }
            }
            catch (System.Exception ex)
            {
                Logger.INSTANCE.Log("ScreenCover", ex, "JaldaVex.ScreenCover", "Tracker_OnChangedState");
            }
        }

        private async void setLayoutToDangerous()
        {
            // The half-transparent danger layer lets the content below stay visible.
            DangerLayout.Opacity = 0.5;
            DangerLayout.IsVisible = true;
        }

        private async void setLayoutToNormal()
        {
            DangerLayout.IsVisible = false;
        }

        void Banner_OnBannerChanged(object sender, System.EventArgs e)
        {
            try
            {
                // If Time_Last_Updated_Position is 30 and the last position is 45 s old, then 45 >
                // 30 and enter is false, so NoRegistration runs once. Later banners skip this
                // until the next OnAppearing. A missing key throws and is logged.
                if (System.DateTime.Now.Subtract(Session.Tracker.LastKnownPositionTimeStamp).TotalSeconds > System.Convert.ToInt32(Session.ApplicationParameters["Time_Last_Updated_Position"].Value)
                    && !enter)
                {
                    enter = true;
                    Session.Registration.Speeds.NoRegistration();
                }
            }
            catch (System.Exception ex)
            {
                Logger.INSTANCE.Log("ScreenCover", ex, "JaldaVex.ScreenCover", "Banner_OnBannerChanged");
            }
        }

        /// <summary>
        /// Returning true consumes the back press, so the cover cannot be left this way, and the
        /// toast explains why.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            DependencyService.Get<IGetToast>().GetToast( "Il menu è disabilitato durante la guida", "", false);
            return true;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            enter = false;
            firsttime = true;
            // The singletons' events reach this page only while it is shown.
            BannerManager.Instance.OnBannerChanged += Banner_OnBannerChanged;
            Session.Tracker.OnChangedState += Tracker_OnChangedState;
            try
            {
                if (Session.ApplicationParameters.ContainsKey("DataCollection_NoDriving_Time_Limit"))
                {
                    

                    // The value is divided by 1000 for display in seconds using integer division,
                    // so 90500 shows as 90.
                    int param = System.Convert.ToInt32(Session.ApplicationParameters["DataCollection_NoDriving_Time_Limit"].Value) / 1000;
                    
                    lbScreenCoverAdvice.Text = $"La schermata si sbloccherà automaticamente dopo {param} secondi che ti sarai fermato";
                }
            }
            catch (System.Exception ex)
            {
                Logger.INSTANCE.Log("ScreenCover", ex, "JaldaVex.ScreenCover", "OnAppearing");
            }
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            // Removing the handlers here mirrors OnAppearing, so each new appearance adds exactly
            // one subscription to each event.
            BannerManager.Instance.OnBannerChanged -= Banner_OnBannerChanged;
            Session.Tracker.OnChangedState -= Tracker_OnChangedState;
        }

        #region interface per swipe layout
        /// <summary>
        /// The popup only asks for a choice, and the flags and mode change only when the message
        /// handler runs.
        /// </summary>
        public async void onLeftSwipe(View view)
        {
            if (swipeleft)
            {
                await Navigation.PushPopupAsync(new CheckStatusDriver(true));
            }
        }

        public async void onRightSwipe(View view)
        {
            if (swiperight)
            {
                await Navigation.PushPopupAsync(new CheckStatusDriver(false));
            }
        }

        /// <summary>
        /// Vertical swipes have no effect on this page.
        /// </summary>
        public void onTopSwipe(View view)
        {
            
        }

        public void onBottomSwipe(View view)
        {
            
        }
        #endregion
    }
}
