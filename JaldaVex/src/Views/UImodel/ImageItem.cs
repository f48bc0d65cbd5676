using JaldaVex.Views.popup;
using Rg.Plugins.Popup.Extensions;
using Xamarin.Forms;

namespace JaldaVex.Views.UImodel
{
    /// <summary>
    /// One thumbnail of the vehicle gallery; a tap opens the photo in ImagePopup, which can delete it.
    /// </summary>
    public class ImageItem : ContentView
    {
        public ImageItem(string url)
        {
            Padding = new Thickness(5);
            Content = new Image { Source = url, Aspect = Aspect.AspectFill, HeightRequest = 140, WidthRequest = 140 };
            var tap = new TapGestureRecognizer();
            tap.Tapped += async (s, e) => await Navigation.PushPopupAsync(new ImagePopup(url));
            GestureRecognizers.Add(tap);
        }
    }
}
