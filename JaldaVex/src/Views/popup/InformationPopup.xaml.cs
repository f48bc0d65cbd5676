/*
 * Popup page that shows a title and a message, with contentType choosing extra behaviour: 1 can
 * reveal a share button for the user's code, and 2 reveals a button that starts the tracker. The
 * constructor stores its arguments so that OnAppearing can pick which button to show. Closing with
 * contentType 0 also removes a ScreenCover modal if one is open.
 */
using System;
using System.Linq;
using Plugin.FacebookClient;
using Plugin.Share;
using Plugin.Share.Abstractions;
using Rg.Plugins.Popup.Extensions;
using Newtonsoft.Json;
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using JaldaVex.Services;


namespace JaldaVex.Views.popup
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class InformationPopup : PopupPage
    {
        /// <summary>
        /// Read only when contentType is 1, where it lets ShareBtn appear if sharing is supported.
        /// </summary>
        bool check;
        string title, content;
        bool supported;
        int contentType;

        /// <summary>
        /// ContentType 0 is the default; values other than 1 or 2 show only the title and message.
        /// </summary>
        public InformationPopup(string Title, string Content, bool checkBtn = false, int ContentType = 0)
        {
            check = checkBtn;
            title = Title;
            content = Content;
            contentType = ContentType;

            // Must run before the labels are set, because it creates TitleLbl and ContentLbl.
            InitializeComponent();

            TitleLbl.Text = Title;
            ContentLbl.Text = Content;
        }

        async void OnBackPressed(object o, EventArgs e)
        {
            if (contentType == 0)
            {
                // Matches by full type name, so any ScreenCover instance on the modal stack
                // counts.
                var page = Navigation.ModalStack.Where(v => v.GetType().FullName == typeof(ScreenCover).FullName).FirstOrDefault();

                if (page != null)
                {
                    // Popups are popped first, then the ScreenCover modal beneath them.
                    await Navigation.PopAllPopupAsync();
                    await Navigation.PopModalAsync();
                }
                else
                    await Navigation.PopAllPopupAsync();
            }
            else
                await Navigation.PopAllPopupAsync();
        }



        async void OnSharedCode(object o, EventArgs e)
        {
            if (CrossShare.IsSupported)
            {
                // The "{0}" placeholder in the Share_Text_Code parameter is replaced with the
                // connected user's code.
                ShareMessage msg = new ShareMessage
                {
                    Text = Session.ApplicationParameters["Share_Text_Code"].Value.Replace("{0}", Session.ConnectedUser.Code)
                };
                await CrossShare.Current.Share(msg);
            }
        }

        async void OnRegistrationClicked(object o, EventArgs e)
        {
            // The tracker starts before the popup closes, and the toast then confirms it.
            Session.Tracker.Start();
            await Navigation.PopPopupAsync();
            DependencyService.Get<IGetToast>().GetToast("JALDAVEX ha avviato il motore di rilevazione dello stile di guida.", "", true);
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            if (contentType == 1)
            {
                if (check)
                {
                    if (CrossShare.IsSupported)
                    {
                        ShareBtn.IsVisible = true;
                    }
                }
            }else if( contentType == 2)
            {

                // The two branches differ only in the spaces padding the button label.
                if(Device.RuntimePlatform == "Android")
                {
                    registrationBtn.Text = "Inizia registrazione";
                }else
                {
                    registrationBtn.Text = "  Inizia registrazione  ";
                }

                registrationBtn.IsVisible = true;
            }

        }
    }
}
