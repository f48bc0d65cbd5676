// Stand-in for Android.App (Mono.Android): application, activity, service and notification objects as plain .NET.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Android.Views;

namespace Android.App
{
	public class Application : Context
	{
		public static Context Context { get; internal set; }

		internal readonly List<IActivityLifecycleCallbacks> Callbacks = new List<IActivityLifecycleCallbacks>();

		protected Application(IntPtr javaReference, JniHandleOwnership transfer) { }

		public virtual void OnCreate() { }
		public virtual void OnTerminate() { }
		public void RegisterActivityLifecycleCallbacks(IActivityLifecycleCallbacks callback) => Callbacks.Add(callback);
		public void UnregisterActivityLifecycleCallbacks(IActivityLifecycleCallbacks callback) => Callbacks.Remove(callback);

		public interface IActivityLifecycleCallbacks
		{
			void OnActivityCreated(Activity activity, Bundle savedInstanceState);
			void OnActivityDestroyed(Activity activity);
			void OnActivityPaused(Activity activity);
			void OnActivityResumed(Activity activity);
			void OnActivitySaveInstanceState(Activity activity, Bundle outState);
			void OnActivityStarted(Activity activity);
			void OnActivityStopped(Activity activity);
		}
	}

	public class Activity : Context
	{
		public Intent Intent { get; set; } = new Intent("android.intent.action.MAIN");
		public int Theme { get; private set; }

		static IEnumerable<Application.IActivityLifecycleCallbacks> Callbacks =>
			(Application.Context as Application)?.Callbacks.ToArray() ?? new Application.IActivityLifecycleCallbacks[0];

		// What Android does to start an activity: OnCreate, then started and resumed.
		internal void Start(Bundle bundle)
		{
			OnCreate(bundle);
			foreach (var c in Callbacks) c.OnActivityStarted(this);
			foreach (var c in Callbacks) c.OnActivityResumed(this);
		}

		protected virtual void OnCreate(Bundle savedInstanceState)
		{
			foreach (var c in Callbacks) c.OnActivityCreated(this, savedInstanceState);
		}

		public void SetTheme(int resid) => Theme = resid;
		protected virtual void OnActivityResult(int requestCode, Result resultCode, Intent data) { }
		public virtual void OnRequestPermissionsResult(int requestCode, string[] permissions, Permission[] grantResults) { }
	}

	public abstract class Service : Context
	{
		internal static readonly Dictionary<Type, Service> Running = new Dictionary<Type, Service>();
		int lastStartId;
		int foregroundId;

		// Context.StartService: the first start creates the service, every start delivers the intent.
		internal static void Start(Intent intent)
		{
			Service service;
			bool created = false;
			lock (Running)
			{
				if (!Running.TryGetValue(intent.Component, out service))
				{
					Running[intent.Component] = service = (Service)Activator.CreateInstance(intent.Component);
					created = true;
				}
			}
			if (created) service.OnCreate();
			service.OnStartCommand(intent, 0, ++service.lastStartId);
		}

		internal void Stop()
		{
			lock (Running) Running.Remove(GetType());
			OnDestroy();
		}

		public abstract IBinder OnBind(Intent intent);
		public virtual void OnCreate() { }
		public virtual StartCommandResult OnStartCommand(Intent intent, StartCommandFlags flags, int startId) => StartCommandResult.Sticky;
		public virtual void OnDestroy() { }

		public void StartForeground(int id, Notification notification)
		{
			foregroundId = id;
			NotificationManager.Instance.Notify(id, notification);
		}

		public void StopForeground(bool removeNotification)
		{
			if (removeNotification) NotificationManager.Instance.Cancel(foregroundId);
		}

		public void StopSelf(int startId)
		{
			if (startId == lastStartId) Stop();
		}
	}

	public enum Result { Canceled = 0, Ok = -1 }
	[Flags] public enum StartCommandFlags { Redelivery = 1, Retry = 2 }
	public enum StartCommandResult { NotSticky = 2, Sticky = 1 }
	public enum NotificationImportance { Default = 3 }
	public enum NotificationPriority { Default = 0, Max = 2 }
	[Flags] public enum PendingIntentFlags { UpdateCurrent = 134217728 }

	public class NotificationManager
	{
		internal static readonly NotificationManager Instance = new NotificationManager();

		// The notifications being shown, by id.
		public Dictionary<int, Notification> Active { get; } = new Dictionary<int, Notification>();

		/// <summary>
		/// Ignored here; Android registers the channel with the system.
		/// </summary>
		public void CreateNotificationChannel(NotificationChannel channel) { }

		public void Notify(int id, Notification notification)
		{
			lock (Active) Active[id] = notification;
			Console.WriteLine($"[notifica] {notification.Title}: {notification.Text}");
		}

		public void Cancel(int id) { lock (Active) Active.Remove(id); }
		public void CancelAll() { lock (Active) Active.Clear(); }
	}

	public class NotificationChannel
	{
		public NotificationChannel(string id, string name, NotificationImportance importance) { }
	}

	public class Notification
	{
		public string Title, Text;
		public int SmallIcon;
		public PendingIntent ContentIntent;
		public List<Action> Actions = new List<Action>();

		public class Builder
		{
			readonly Notification n = new Notification();
			public Builder(Context context) { }
			public Builder SetContentTitle(string title) { n.Title = title; return this; }
			public Builder SetContentText(string text) { n.Text = text; return this; }
			public Builder SetSmallIcon(int icon) { n.SmallIcon = icon; return this; }
			/// <summary>
			/// Priority and ongoing are dropped here, while Android keeps both on the built
			/// notification.
			/// </summary>
			public Builder SetPriority(int priority) => this;
			public Builder SetContentIntent(PendingIntent intent) { n.ContentIntent = intent; return this; }
			public Builder SetOngoing(bool ongoing) => this;
			public Builder AddAction(Action action) { n.Actions.Add(action); return this; }
			public Notification Build() => n;
		}

		public class Action
		{
			public int Icon;
			public string Title;
			public PendingIntent Intent;

			public class Builder
			{
				readonly Action a;
				public Builder(int icon, string title, PendingIntent intent) { a = new Action { Icon = icon, Title = title, Intent = intent }; }
				public Action Build() => a;
			}
		}
	}

	public class PendingIntent
	{
		public Intent Intent { get; private set; }
		/// <summary>
		/// Request code and flags are ignored and every call makes a new object, whereas Android
		/// matches pending intents by request code and intent, and UpdateCurrent replaces the
		/// extras of a matching one.
		/// </summary>
		public static PendingIntent GetService(Context context, int requestCode, Intent intent, PendingIntentFlags flags) => new PendingIntent { Intent = intent };
		public static PendingIntent GetActivity(Context context, int requestCode, Intent intent, PendingIntentFlags flags) => new PendingIntent { Intent = intent };
	}

	[AttributeUsage(AttributeTargets.Class)]
	public sealed class ActivityAttribute : Attribute
	{
		public string Label { get; set; }
		public string Icon { get; set; }
		public string Theme { get; set; }
		public bool MainLauncher { get; set; }
		public SoftInput WindowSoftInputMode { get; set; }
		public ConfigChanges ConfigurationChanges { get; set; }
		public ScreenOrientation ScreenOrientation { get; set; }
	}

	[AttributeUsage(AttributeTargets.Class)] public sealed class ApplicationAttribute : Attribute { }
	[AttributeUsage(AttributeTargets.Class)] public sealed class ServiceAttribute : Attribute { }
}
