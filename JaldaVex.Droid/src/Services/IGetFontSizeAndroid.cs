/*
 * Returns the system text scale the user has chosen, which is 1.0 at the default size and larger
 * for bigger text.
 */
using JaldaVex.Services;

[assembly: Xamarin.Forms.Dependency(typeof(JaldaVex.Droid.Services.IGetFontSizeAndroid))]

namespace JaldaVex.Droid.Services
{
	public class IGetFontSizeAndroid : IGetFontSize
	{

		public double IGetFontSize()
		{
			return Android.Content.Res.Resources.System.Configuration.FontScale;
		}

	}
}
