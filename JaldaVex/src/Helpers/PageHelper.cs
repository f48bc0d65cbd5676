using Xamarin.Forms;

namespace JaldaVex.Helpers
{
	public static class PageHelper
	{
        /// <summary>Ensures there is some padding on the top of the page</summary>
        /// <remarks>This method is executed after the `InitializeComponent` method and sets the top padding of the page according to the platform.</remarks>
        /// <param name="page">The page to apply padding too</param>
        public static void EnsureTopPadding(Page page)
		{
            // Platforms other than iOS and Android keep whatever padding the page already has.
            // This runs after InitializeComponent, so it overrides padding set in XAML.
            switch (Device.RuntimePlatform)
			{
				case Device.iOS:
                    // A value of 25 represents the height of the status bar in an iOS device without any call indicator.
                    // If there is a call in progress, an extra of 15 units is added to the status bar padding which changes the
                    // total value to 40 units. More information: https://developer.apple.com/ios/human-interface-guidelines/visual-design/layout/
                    page.Padding = new Thickness(0, 25, 0, 0);

                    // If you need to add space for a navigation bar in XAML, the sum of iOS Status Bar + iOS Navigation Bar = 25 + 44 = 69
                    break;
				case Device.Android:
                    // Android gets an explicit zero top padding, which replaces any padding
                    // declared for the page in XAML.
                    page.Padding = new Thickness(0, 0, 0, 0);
                    
                    break;
			}
		}
        
	}
}
