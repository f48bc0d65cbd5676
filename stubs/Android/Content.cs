// Stand-in for Android.Content, Android.Content.Res and Android.Content.PM (Mono.Android) as plain .NET.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Android.App;
using Android.OS;

namespace Android.Content
{
	public class Context
	{
		public const string NotificationService = "notification";
		public const string PowerService = "power";
		public const string ClipboardService = "clipboard";

		public Context ApplicationContext => Application.Context;

		public object GetSystemService(string name)
		{
			switch (name)
			{
				case NotificationService: return NotificationManager.Instance;
				case PowerService: return PowerManager.Instance;
				case ClipboardService: return ClipboardManager.Instance;
				default: return null;
			}
		}

		// As on Android, the service is created and started once the current work on the UI thread is done.
		public void StartService(Intent service) => AndroidHost.Post(() => Service.Start(service));

		// The app's string resource: its name from the app's Resource.String, its text from the
		// Resources/values/strings.xml that the app embeds as "strings.xml".
		public string GetText(int resId)
		{
			// An id without a constant, or a name without a string element, makes First throw
			// InvalidOperationException here, where Android throws Resources.NotFoundException.
			var assembly = GetType().Assembly;
			var strings = assembly.GetTypes().First(t => t.FullName.EndsWith(".Resource+String"));
			string name = strings.GetFields().First(f => f.IsLiteral && (int)f.GetRawConstantValue() == resId).Name;
			using (var xml = assembly.GetManifestResourceStream("strings.xml"))
				return XDocument.Load(xml).Root.Elements("string").First(e => (string)e.Attribute("name") == name).Value;
		}
	}

	public class Intent
	{
		public Intent(string action) { Action = action; }
		/// <summary>
		/// The packageContext is ignored here, while Android's Intent takes the component's package
		/// from it.
		/// </summary>
		public Intent(Context packageContext, Type type) { Component = type; }

		public Type Component { get; }
		public string Action { get; set; }
		public ActivityFlags Flags { get; private set; }
		public Dictionary<string, object> Extras { get; } = new Dictionary<string, object>();

		public Intent SetAction(string action) { Action = action; return this; }
		public Intent SetFlags(ActivityFlags flags) { Flags = flags; return this; }
		public Intent PutExtra(string name, bool value) { Extras[name] = value; return this; }
	}

	[Flags] public enum ActivityFlags { SingleTop = 536870912 }

	public abstract class BroadcastReceiver
	{
		public abstract void OnReceive(Context context, Intent intent);
	}

	/// <summary>
	/// This stub takes none of the real attribute's properties, such as Name, Enabled or Exported.
	/// </summary>
	[AttributeUsage(AttributeTargets.Class)] public sealed class BroadcastReceiverAttribute : Attribute { }

	public class ClipboardManager
	{
		internal static readonly ClipboardManager Instance = new ClipboardManager();
		public ClipData PrimaryClip { get; set; }
	}

	public class ClipData
	{
		public string Label { get; private set; }
		public string Text { get; private set; }
		public static ClipData NewPlainText(string label, string text) => new ClipData { Label = label, Text = text };
	}
}

namespace Android.Content.Res
{
	public class Resources
	{
		public static Resources System { get; } = new Resources();
		public Configuration Configuration { get; } = new Configuration();
	}

	public class Configuration
	{
		public float FontScale { get; set; } = 1.0f;
	}
}

namespace Android.Content.PM
{
	[Flags] public enum ConfigChanges { Orientation = 128, ScreenSize = 1024 }
	public enum ScreenOrientation { Portrait = 1 }
	public enum Permission { Denied = -1, Granted = 0 }
}
