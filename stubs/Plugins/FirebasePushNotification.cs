// Stand-in for Plugin.FirebasePushNotification: keeps the subscribed topics and hands on token refreshes.
using System.Collections.Generic;
using Plugin.FirebasePushNotification.Abstractions;

namespace Plugin.FirebasePushNotification.Abstractions
{
	public class FirebasePushNotificationTokenEventArgs : System.EventArgs
	{
		public FirebasePushNotificationTokenEventArgs(string token)
		{
			Token = token;
		}

		public string Token { get; }
	}

	public delegate void FirebasePushNotificationTokenEventHandler(object source, FirebasePushNotificationTokenEventArgs e);
}

namespace Plugin.FirebasePushNotification
{
	public static class CrossFirebasePushNotification
	{
		public static FirebasePushNotificationImplementation Current { get; } = new FirebasePushNotificationImplementation();
	}

	public class FirebasePushNotificationImplementation
	{
		readonly List<string> topics = new List<string>();

		public event FirebasePushNotificationTokenEventHandler OnTokenRefresh;

		public string[] SubscribedTopics
		{
			get { lock (topics) return topics.ToArray(); }
		}

		public void Subscribe(string topic)
		{
			lock (topics)
				if (!topics.Contains(topic))
					topics.Add(topic);
		}

		public void Unsubscribe(string topic)
		{
			lock (topics)
				topics.Remove(topic);
		}

		// Called by the Android stand-in's FirebasePushNotificationManager.Initialize with a new token.
		public void RaiseTokenRefresh(string token)
		{
			OnTokenRefresh?.Invoke(this, new FirebasePushNotificationTokenEventArgs(token));
		}
	}
}
