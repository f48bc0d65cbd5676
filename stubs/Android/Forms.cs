// Stand-in for Xamarin.Forms.Platform.Android's Forms.Init and platform: a headless Forms platform whose UI thread is AndroidHost's; no renderer draws anything.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Android.App;
using Android.OS;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms
{
	public static class Forms
	{
		static readonly object alertSubscriber = new object();

		public static void Init(Android.Content.Context activity, Bundle bundle)
		{
			Device.PlatformServices = new HeadlessServices();
			Device.Info = new HeadlessDeviceInfo();
			Device.SetIdiom(TargetIdiom.Phone);
			// The head's [assembly: Dependency] services are found by DependencyService's first Get.
			Registrar.ExtraAssemblies = new[] { activity.GetType().Assembly };
			DependencyService.Register<ISystemResourcesProvider, SystemResources>();
			MessagingCenter.Unsubscribe<Page, AlertArguments>(alertSubscriber, Page.AlertSignalName);
			MessagingCenter.Subscribe<Page, AlertArguments>(alertSubscriber, Page.AlertSignalName, (page, alert) => AndroidHost.Show(alert));
		}

		// LoadApplication: the application becomes the running one and its MainPage is shown.
		internal static void Load(Application application)
		{
			Application.Current = application;
			new Screen(application);
		}

		// What a renderer's presence means to Forms: the page can show alerts (and pending ones go out).
		internal static void Enable(Page page)
		{
			if (page == null || page.IsPlatformEnabled)
				return;
			page.IsPlatformEnabled = true;
			if (page is TabbedPage tabs)
			{
				tabs.PropertyChanging += (s, e) => { if (e.PropertyName == nameof(TabbedPage.CurrentPage)) tabs.CurrentPage?.SendDisappearing(); };
				tabs.CurrentPageChanged += (s, e) => tabs.CurrentPage?.SendAppearing();
			}
		}

		// The platform's window: MainPage and the modal stack, with appearing and disappearing as on Android.
		sealed class Screen : INavigation
		{
			readonly List<Page> modals = new List<Page>();
			Page root;

			public Screen(Application app)
			{
				app.PageAppearing += (s, page) => Enable(page);
				app.DescendantAdded += (s, e) => Enable(e.Element as Page);
				// A new MainPage replaces the window's pages once the current work is done, as on Android.
				app.PropertyChanged += (s, e) =>
				{
					if (e.PropertyName != nameof(Application.MainPage))
						return;
					var page = app.MainPage;
					AndroidHost.Post(() => { if (app.MainPage == page && root != page) SetPage(page); });
				};
				app.NavigationProxy.Inner = this;
				SetPage(app.MainPage);
			}

			Page Current => modals.Count > 0 ? modals[modals.Count - 1] : root;

			void SetPage(Page page)
			{
				foreach (var old in modals.Append(root).Where(p => p != null))
					old.SendDisappearing();
				modals.Clear();
				root = page;
				Enable(page);
				page?.SendAppearing();
			}

			public IReadOnlyList<Page> ModalStack => modals.ToList();
			public IReadOnlyList<Page> NavigationStack => new List<Page>();

			public Task PushModalAsync(Page modal) => PushModalAsync(modal, true);
			public Task PushModalAsync(Page modal, bool animated)
			{
				Current?.SendDisappearing();
				modals.Add(modal);
				Enable(modal);
				modal.SendAppearing();
				return Task.CompletedTask;
			}

			public Task<Page> PopModalAsync() => PopModalAsync(true);
			public Task<Page> PopModalAsync(bool animated)
			{
				if (modals.Count == 0)
					throw new InvalidOperationException("PopModal must not be called if ModalStack is empty");
				var modal = modals[modals.Count - 1];
				modals.RemoveAt(modals.Count - 1);
				modal.SendDisappearing();
				Current?.SendAppearing();
				return Task.FromResult(modal);
			}

			static Exception Global(string what) => new InvalidOperationException(what + " is not supported globally on Android, please use a NavigationPage.");
			public Task PushAsync(Page page) => throw Global("PushAsync");
			public Task PushAsync(Page page, bool animated) => throw Global("PushAsync");
			public Task<Page> PopAsync() => throw Global("PopAsync");
			public Task<Page> PopAsync(bool animated) => throw Global("PopAsync");
			public Task PopToRootAsync() => throw Global("PopToRootAsync");
			public Task PopToRootAsync(bool animated) => throw Global("PopToRootAsync");
			public void InsertPageBefore(Page page, Page before) => throw Global("InsertPageBefore");
			public void RemovePage(Page page) => throw Global("RemovePage");
		}

		sealed class HeadlessServices : IPlatformServices
		{
			static readonly HttpClient http = new HttpClient();

			public bool IsInvokeRequired => !AndroidHost.OnUiThread;
			public string RuntimePlatform => Device.Android;
			/// <summary>
			/// Always Light here, where Forms on Android follows the device's dark-theme setting.
			/// </summary>
			public OSAppTheme RequestedTheme => OSAppTheme.Light;

			public void BeginInvokeOnMainThread(Action action) => AndroidHost.Post(action);

			public void StartTimer(TimeSpan interval, Func<bool> callback)
			{
				Timer timer = null;
				timer = new Timer(_ => AndroidHost.Post(() =>
				{
					if (AndroidHost.IsRunning(timer) && !callback())
						AndroidHost.StopTimer(timer);
				}));
				AndroidHost.StartTimer(timer, interval);
			}

			/// <summary>
			/// Fixed sizes here, with useOldSizes ignored, while Forms on Android returns a
			/// different set of sizes when it is true.
			/// </summary>
			public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes)
			{
				switch (size)
				{
					case NamedSize.Micro: return 10;
					case NamedSize.Medium: return 17;
					case NamedSize.Large: return 22;
					case NamedSize.Body: return 16;
					case NamedSize.Caption: return 12;
					case NamedSize.Header: return 96;
					case NamedSize.Title: return 24;
					case NamedSize.Subtitle: return 16;
					default: return 14;
				}
			}

			/// <summary>
			/// Every view is measured as at most 100 by 20 here, where Forms on Android measures
			/// the native control.
			/// </summary>
			public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint) =>
				new SizeRequest(new Size(Math.Min(widthConstraint, 100), Math.Min(heightConstraint, 20)));

			/// <summary>
			/// Writes the address to the console, where Forms on Android opens it with an
			/// ACTION_VIEW intent.
			/// </summary>
			public void OpenUriAction(Uri uri) => Console.WriteLine("[link] " + uri);
			public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();
			public IIsolatedStorageFile GetUserStoreForApplication() => new TempStore();
			public Ticker CreateTicker() => new HeadlessTicker();
			public Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken) => http.GetStreamAsync(uri, cancellationToken);
			public string GetHash(string input) => string.Concat(MD5.HashData(Encoding.UTF8.GetBytes(input)).Select(b => b.ToString("x2")));
			public string GetMD5Hash(string input) => GetHash(input);
			public Color GetNamedColor(string name) => Color.Default;
			public void QuitApplication() { }
		}

		// No frames are drawn, so an animation ends at once.
		sealed class HeadlessTicker : Ticker
		{
			public override bool SystemEnabled => false;
			protected override void EnableTimer() { }
			protected override void DisableTimer() { }
		}

		sealed class HeadlessDeviceInfo : DeviceInfo
		{
			/// <summary>
			/// Fixed values here, where Forms on Android reads them from the device's display
			/// metrics.
			/// </summary>
			public override Size PixelScreenSize => new Size(1080, 1920);
			public override Size ScaledScreenSize => new Size(360, 640);
			public override double ScalingFactor => 3;
		}

		sealed class SystemResources : ISystemResourcesProvider
		{
			/// <summary>
			/// Empty here, where Forms on Android fills this dictionary with the built-in label
			/// styles of Device.Styles.
			/// </summary>
			public IResourceDictionary GetSystemResources() => new ResourceDictionary();
		}

		// The app's store: a folder under the temp directory.
		sealed class TempStore : IIsolatedStorageFile
		{
			static readonly string root = Path.Combine(Path.GetTempPath(), "jaldavex-store");
			static string At(string path) => Path.Combine(root, path);

			public Task CreateDirectoryAsync(string path) => Task.FromResult(Directory.CreateDirectory(At(path)));
			public Task<bool> GetDirectoryExistsAsync(string path) => Task.FromResult(Directory.Exists(At(path)));
			public Task<bool> GetFileExistsAsync(string path) => Task.FromResult(File.Exists(At(path)));
			public Task<DateTimeOffset> GetLastWriteTimeAsync(string path) => Task.FromResult(new DateTimeOffset(File.GetLastWriteTimeUtc(At(path))));
			public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access) => OpenFileAsync(path, mode, access, FileShare.Read);
			public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access, FileShare share) => Task.FromResult<Stream>(new FileStream(At(path), mode, access, share));
		}
	}
}
