// Stand-in for Xam.Plugins.Notifier: a notification is one line on the console.
using System;
using Plugin.LocalNotifications.Abstractions;

namespace Plugin.LocalNotifications.Abstractions
{
	public interface ILocalNotifications
	{
		void Show(string title, string body, int id = 0);
	}
}

namespace Plugin.LocalNotifications
{
	public static class CrossLocalNotifications
	{
		public static ILocalNotifications Current { get; } = new ConsoleNotifications();

		class ConsoleNotifications : ILocalNotifications
		{
			public void Show(string title, string body, int id = 0)
			{
				Console.WriteLine("[notifica] " + title + ": " + body);
			}
		}
	}
}
