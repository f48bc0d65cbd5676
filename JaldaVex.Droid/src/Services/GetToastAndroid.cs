/*
 * Shows a message as an Android toast through the MainActivity context, using the long duration
 * when delayLong is true and the short one otherwise.
 */
using Android.Content;
using Android.Widget;
using JaldaVex.Services;

[assembly: Xamarin.Forms.Dependency(typeof(JaldaVex.Droid.Services.GetToastAndroid))]

namespace JaldaVex.Droid.Services
{
	public class GetToastAndroid : IGetToast
	{

		public void GetToast(string message, string title, bool delayLong)
		{

			Toast toast;

			Context context = MainActivity.getContext();
			if (delayLong)
			{
				toast = Toast.MakeText(context, message, ToastLength.Long);
			}
			else
			{
				toast = Toast.MakeText(context, message, ToastLength.Short);
			}

			toast.Show();
		}



	}
}
