// Stand-in for the Android-only members of the plugins (Geolocator, Permissions, FacebookClient, FirebasePushNotification, CurrentActivity, Rg.Plugins.Popup).
using System;
using Android.App;
using Android.Content;
using Android.OS;

namespace Plugin.Geolocator
{
	public class GeolocatorImplementation
	{
		// Which location providers to use; the replayed track serves them all alike.
		public static string[] ProvidersToUse { get; set; }
		public static string[] ProvidersToUseWhileListening { get; set; }
	}
}

namespace Plugin.Permissions
{
	public class PermissionsImplementation
	{
		public static PermissionsImplementation Current { get; } = new PermissionsImplementation();

		// Permission requests are answered at once, so no result is waited on here.
		public void OnRequestPermissionsResult(int requestCode, string[] permissions, Android.Content.PM.Permission[] grantResults) { }
	}
}

namespace Plugin.FacebookClient
{
	public static class FacebookClientManager
	{
		public static void Initialize(Activity activity) { }
		public static void OnActivityResult(int requestCode, Result resultCode, Intent intent) { }
	}
}

namespace Plugin.FirebasePushNotification
{
	public static class FirebasePushNotificationManager
	{
		// The device registers with push and gets a new token, announced once the UI thread is free.
		public static void Initialize(Context context, bool resetToken, bool createDefaultNotificationChannel = true, bool autoRegistration = true)
		{
			string token = Guid.NewGuid().ToString("N");
			AndroidHost.Post(() => CrossFirebasePushNotification.Current.RaiseTokenRefresh(token));
		}

		// The launch intent carries no notification here.
		public static void ProcessIntent(Intent intent, bool enableDelayedResponse = true) { }
	}
}

namespace Plugin.CurrentActivity
{
	public static class CrossCurrentActivity
	{
		public static CurrentActivityImplementation Current { get; } = new CurrentActivityImplementation();
	}

	public class CurrentActivityImplementation
	{
		public Activity Activity { get; set; }
	}
}

namespace Rg.Plugins.Popup
{
	public static class Popup
	{
		public static void Init(Context context, Bundle bundle) { }
	}
}
