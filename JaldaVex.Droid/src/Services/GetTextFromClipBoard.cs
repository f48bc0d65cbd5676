/*
 * Puts text on the Android clipboard as its primary clip for callers of IClipBoard, using the
 * activity context captured when this instance is created.
 */
using Android.Content;
using JaldaVex.Services;

[assembly: Xamarin.Forms.Dependency(typeof(JaldaVex.Droid.Services.GetTextFromClipBoard))]

namespace JaldaVex.Droid.Services
{
	class GetTextFromClipBoard : IClipBoard
	{


		Context context = MainActivity.getContext();

		public void StringCopyToClipBoard(string text)
		{
			ClipboardManager clipboard = (ClipboardManager)context.GetSystemService(Context.ClipboardService);
			ClipData clip = ClipData.NewPlainText("xxx_title", text);
			clipboard.PrimaryClip = clip;
		}


	}
}
