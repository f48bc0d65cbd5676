/*
 * Connects the main page's XAML-declared elements to its code fields and fills in the user's
 * ranking display. The runtime initializer first loads the page's XAML, then looks up each named
 * element and stores it in a field. Later code such as showPosition depends on those fields, so
 * initialization must run before it. showPosition reads last week's statistics and the service's
 * total user count, then switches the position labels from the "no position" state to the "has
 * position" state.
 */
namespace JaldaVex.Views {
    using System;
    using System.Linq;
    using JaldaVex.Models;
    using JaldaVex.Services;
    
    
    public partial class MainPage : global::Xamarin.Forms.ContentPage {
        
        /// <summary>
        /// Assigns each named-element field in one pass.
        /// </summary>
        private void __InitComponentRuntime() {
            // Must come first: the named elements only exist after the XAML has been loaded into
            // this page, so the lookups below depend on it.
            global::Xamarin.Forms.Xaml.Extensions.LoadFromXaml(this, typeof(MainPage));
            // Each lookup uses the name given in the XAML and the element type expected here.
            MasterLayout = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.StackLayout>(this, "MasterLayout");
            imageBanner = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Image>(this, "imageBanner");
            stackAlertLbl = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.StackLayout>(this, "stackAlertLbl");
            testAlertLbl = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Label>(this, "testAlertLbl");
            positionChartNotAvailable = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.StackLayout>(this, "positionChartNotAvailable");
            ChartImage = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Image>(this, "ChartImage");
            positionChartAvailable = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.StackLayout>(this, "positionChartAvailable");
            imageLeftArrowPosition = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Image>(this, "imageLeftArrowPosition");
            gridPositions = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Grid>(this, "gridPositions");
            imageThumbs = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Image>(this, "imageThumbs");
            labelPosition = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Label>(this, "labelPosition");
            labelPoints = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Label>(this, "labelPoints");
            stackWeeks = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.StackLayout>(this, "stackWeeks");
            labelWeeks = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Label>(this, "labelWeeks");
            imageRightArrowPosition = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Image>(this, "imageRightArrowPosition");
            detailBtn = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Button>(this, "detailBtn");
            facebookShare = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Button>(this, "facebookShare");
            PositionFlagLbl = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Label>(this, "PositionFlagLbl");
            yesPositionFrame = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Label>(this, "yesPositionFrame");
            noPositionLbl = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.StackLayout>(this, "noPositionLbl");
            LayoutBtnSocial = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.StackLayout>(this, "LayoutBtnSocial");
            btnSocialChallange = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Button>(this, "btnSocialChallange");
            PositionListView = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.ListView>(this, "PositionListView");
            ExpandListImage = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.StackLayout>(this, "ExpandListImage");
            ExpandImg = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Image>(this, "ExpandImg");
            NoPositionListView = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.StackLayout>(this, "NoPositionListView");
            LayoutSuggestion = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.RelativeLayout>(this, "LayoutSuggestion");
            backgroundImage = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Image>(this, "backgroundImage");
            WeeklySummaryLbl = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Label>(this, "WeeklySummaryLbl");
            lbWeeklySuggestion = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Label>(this, "lbWeeklySuggestion");
            lbWeeklyFuel = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Label>(this, "lbWeeklyFuel");
        }
        
        /// <summary>
        /// Declared async void, so callers cannot await it or see its errors; the try block keeps
        /// any failure inside the method.
        /// </summary>
        private async void showPosition() {
            try {
                // When no statistics are available, nothing changes and the "no position" state
                // stays as it was.
                if (StatisticsLastWeek.Instance.IsAvaliable) {
                    // Requests the total user count, which becomes the denominator of the
                    // displayed rank.
                    WSResult result = await ServiceClient.GetData(Session.AUTH_TOKEN, "GetTotalUsers", null, "sParamsIn");
                    // On a failed status or a null object, allUser is left unchanged and keeps
                    // whatever value it had, but the labels are still updated.
                    if (result.Status && result.Object != null) {
                        // The reply is converted to an integer and then formatted with group
                        // separators, for example "12345" becomes 12345 and then "12,345" in a
                        // culture whose group separator is a comma. Non-numeric text makes
                        // Convert.ToInt32 throw, which sends control to the catch block.
                        allUser = Convert.ToInt32(result.Object.ToString()).ToString("N0");
                    }
                    // Hides the "no position" layout and shows the position label and its flag
                    // together so that only one state is visible.
                    noPositionLbl.IsVisible = false;
                    yesPositionFrame.IsVisible = true;
                    PositionFlagLbl.IsVisible = true;
                    // Shows the most recent entry in the position series over the total, for
                    // example "250 / 12,345". If DataPoints or Position is null, the
                    // null-conditional chain yields null, which concatenates as an empty string
                    // and leaves " / " plus the total.
                    yesPositionFrame.Text = StatisticsLastWeek.Instance.DataPoints?.Position?.LastOrDefault().ToString() + " / " + allUser;
                }
            }
            catch (Exception ex) {
                // Logs the exception instead of rethrowing it. Any label changes made before the
                // failure remain on screen.
                Logger.INSTANCE.Log("showPosition", ex, "JaldaVex.Views.MainPage", "showPosition");
            }
        }
    }
}
