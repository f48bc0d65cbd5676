// Stand-in for Xamarin.Forms.Platform.Android, Xamarin.Facebook and Android.Support.V4.App: the activity base, ExportRenderer, the image renderer base (never drawn), the notification builder.
using System;
using Android.App;
using Android.Content;
using Android.Graphics;

namespace Xamarin.Forms
{
	[AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
	public sealed class ExportRendererAttribute : HandlerAttribute
	{
		public ExportRendererAttribute(Type handler, Type target) : base(handler, target) { }
	}
}

namespace Xamarin.Forms.Platform.Android
{
	public class FormsAppCompatActivity : Activity
	{
		public static int TabLayoutResource { get; set; }
		public static int ToolbarResource { get; set; }

		protected void LoadApplication(Application application) => Forms.Load(application);
	}

	public class ImageRenderer : global::Android.Views.View
	{
		public ImageRenderer(Context context) : base(context) { }
		/// <summary>
		/// Never assigned, so always null here, where the real renderer sets it to the Image it
		/// shows.
		/// </summary>
		public Image Element { get; }
		protected virtual bool DrawChild(Canvas canvas, global::Android.Views.View child, long drawingTime) => true;
		protected virtual void OnElementChanged(ElementChangedEventArgs<Image> e) { }
	}

	public class ElementChangedEventArgs<TElement> : EventArgs where TElement : Element
	{
		public ElementChangedEventArgs(TElement oldElement, TElement newElement) { OldElement = oldElement; NewElement = newElement; }
		public TElement OldElement { get; }
		public TElement NewElement { get; }
	}

	public static class ColorExtensions
	{
		public static global::Android.Graphics.Color ToAndroid(this Color self) =>
			new global::Android.Graphics.Color((int)(self.R * 255), (int)(self.G * 255), (int)(self.B * 255), (int)(self.A * 255));
	}
}

namespace Xamarin.Facebook
{
	public interface ICallbackManager { }

	public static class CallbackManagerFactory
	{
		public static ICallbackManager Create() => new CallbackManager();
		class CallbackManager : ICallbackManager { }
	}
}

namespace Android.Support.V4.App
{
	public static class NotificationCompat
	{
		public class Builder
		{
			readonly Notification.Builder builder;
			/// <summary>
			/// The channelId is dropped and SetOngoing does nothing, whereas NotificationCompat
			/// applies both to the notification it builds.
			/// </summary>
			public Builder(Context context, string channelId) { builder = new Notification.Builder(context); }
			public Builder SetContentTitle(string title) { builder.SetContentTitle(title); return this; }
			public Builder SetContentText(string text) { builder.SetContentText(text); return this; }
			public Builder SetSmallIcon(int icon) { builder.SetSmallIcon(icon); return this; }
			public Builder SetContentIntent(PendingIntent intent) { builder.SetContentIntent(intent); return this; }
			public Builder SetOngoing(bool ongoing) => this;
			public Builder AddAction(int icon, string title, PendingIntent intent) { builder.AddAction(new Notification.Action.Builder(icon, title, intent).Build()); return this; }
			public Notification Build() => builder.Build();
		}
	}
}
