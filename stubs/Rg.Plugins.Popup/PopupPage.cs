// Stand-in for Rg.Plugins.Popup: PopupPage, a ContentPage shown above the app's pages.
using Xamarin.Forms;

namespace Rg.Plugins.Popup.Pages
{
	public class PopupPage : ContentPage
	{
		public static readonly BindableProperty CloseWhenBackgroundIsClickedProperty =
			BindableProperty.Create(nameof(CloseWhenBackgroundIsClicked), typeof(bool), typeof(PopupPage), true);

		public bool CloseWhenBackgroundIsClicked
		{
			get { return (bool)GetValue(CloseWhenBackgroundIsClickedProperty); }
			set { SetValue(CloseWhenBackgroundIsClickedProperty, value); }
		}
	}
}

namespace Rg.Plugins.Popup.Animations
{
	// No animation is played; the type exists so that the namespace resolves.
	public class ScaleAnimation
	{
	}
}
