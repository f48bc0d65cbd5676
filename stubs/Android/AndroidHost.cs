// Stand-in for Android's process and main looper: starts the application and activity on one UI thread, runs posted work and timers there, and hands alerts to the host program.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using Android.Runtime;
using Plugin.FacebookClient;
using Plugin.FirebasePushNotification;
using Plugin.Geolocator;
using Plugin.Sensors;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace Android.App
{
	public static class AndroidHost
	{
		static readonly BlockingCollection<Action> queue = new BlockingCollection<Action>();
		static readonly HashSet<Timer> timers = new HashSet<Timer>();
		static readonly List<AlertArguments> alerts = new List<AlertArguments>();
		static Thread ui;

		// The last exception that posted work (an async void handler, a timer) let out.
		public static Exception LastError { get; private set; }

		// The alert the app shows and waits on, null if none.
		public static AlertArguments PendingAlert { get { lock (alerts) return alerts.FirstOrDefault(); } }

		internal static bool OnUiThread => Thread.CurrentThread == ui;

		// Android starting the app's process: the application, then the launcher activity.
		public static TActivity Launch<TApplication, TActivity>() where TApplication : Application where TActivity : Activity, new()
		{
			return Run(() =>
			{
				var app = (TApplication)Activator.CreateInstance(typeof(TApplication), IntPtr.Zero, JniHandleOwnership.DoNotTransfer);
				Application.Context = app;
				app.OnCreate();
				var activity = new TActivity();
				activity.Start(null);
				return activity;
			});
		}

		public static T Run<T>(Func<T> work)
		{
			if (OnUiThread)
				return work();
			var done = new TaskCompletionSource<T>(TaskCreationOptions.RunContinuationsAsynchronously);
			Post(() =>
			{
				try { done.SetResult(work()); }
				catch (TargetInvocationException e) { done.SetException(e.InnerException); }
				catch (Exception e) { done.SetException(e); }
			});
			return done.Task.GetAwaiter().GetResult();
		}

		public static void Run(Action work) => Run(() => { work(); return 0; });

		// The UI thread, its timers and the network go on meanwhile.
		public static void Wait(TimeSpan time) => Thread.Sleep(time);

		public static bool WaitUntil(Func<bool> condition, TimeSpan timeout)
		{
			var end = DateTime.UtcNow + timeout;
			while (!Run(condition))
			{
				if (DateTime.UtcNow >= end)
					return false;
				Thread.Sleep(50);
			}
			return true;
		}

		// The user taps the alert's accept (true) or cancel (false) button.
		public static void Answer(bool accept)
		{
			Run(() =>
			{
				var alert = PendingAlert ?? throw new InvalidOperationException("No alert is shown");
				lock (alerts) alerts.Remove(alert);
				alert.SetResult(accept);
			});
		}

		// Ends what the last launch left running: services, timers, alerts, popups, notifications, message and plugin event subscriptions.
		public static void Shutdown()
		{
			Run(() =>
			{
				Service[] services;
				lock (Service.Running) services = Service.Running.Values.ToArray();
				foreach (var service in services)
					service.Stop();
				lock (timers)
				{
					foreach (var timer in timers)
						timer.Dispose();
					timers.Clear();
				}
				lock (alerts) alerts.Clear();
				NotificationManager.Instance.CancelAll();
				PopupNavigation.Instance.PopAllAsync();
				typeof(MessagingCenter).GetMethod("ClearSubscribers", BindingFlags.Static | BindingFlags.NonPublic).Invoke(null, null);
				// A new process starts with no listener and no handlers on the plugins' singletons.
				CrossGeolocator.Current.StopListeningAsync();
				foreach (object plugin in new object[] { CrossGeolocator.Current, CrossFirebasePushNotification.Current })
					foreach (var field in plugin.GetType().GetFields(BindingFlags.Instance | BindingFlags.NonPublic).Where(f => typeof(Delegate).IsAssignableFrom(f.FieldType)))
						field.SetValue(plugin, null);
				CrossSensors.Reset();
				// Nor does the Facebook client hold in memory more than a new one (its sign-in is on storage).
				var facebook = CrossFacebookClient.Current;
				var fresh = Activator.CreateInstance(facebook.GetType(), true);
				foreach (var field in facebook.GetType().GetFields(BindingFlags.Instance | BindingFlags.NonPublic))
					field.SetValue(facebook, field.GetValue(fresh));
				context = new UiContext();
				LastError = null;
			});
		}

		internal static void Post(Action work)
		{
			lock (queue)
			{
				if (ui == null)
				{
					ui = new Thread(Loop) { IsBackground = true, Name = "main" };
					ui.Start();
				}
			}
			queue.Add(work);
		}

		static void Loop()
		{
			foreach (var work in queue.GetConsumingEnumerable())
			{
				SynchronizationContext.SetSynchronizationContext(context);
				try
				{
					work();
				}
				catch (Exception e)
				{
					LastError = e;
					string where = e.StackTrace?.Split('\n').FirstOrDefault()?.Trim();
					Console.Error.WriteLine($"[errore] {e.GetType().Name}: {e.Message} {where}".Replace('\n', ' '));
				}
			}
		}

		internal static void Show(AlertArguments alert) { lock (alerts) alerts.Add(alert); }

		internal static void StartTimer(Timer timer, TimeSpan interval)
		{
			lock (timers) timers.Add(timer);
			timer.Change(interval, interval);
		}

		internal static bool IsRunning(Timer timer) { lock (timers) return timers.Contains(timer); }

		internal static void StopTimer(Timer timer)
		{
			lock (timers) timers.Remove(timer);
			timer.Dispose();
		}

		// The looper of the running launch; Shutdown gives the next launch a new one.
		static UiContext context = new UiContext();

		// A dead process's looper runs nothing more: continuations of the app's awaits that come back
		// after Shutdown (a late network reply, say) are dropped.
		sealed class UiContext : SynchronizationContext
		{
			public override void Post(SendOrPostCallback d, object state) => AndroidHost.Post(() => { if (context == this) d(state); });
			public override void Send(SendOrPostCallback d, object state) => Run(() => d(state));
			public override SynchronizationContext CreateCopy() => this;
		}
	}
}
