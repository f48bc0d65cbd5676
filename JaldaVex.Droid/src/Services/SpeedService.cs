/*
 * Runs location collection as an Android foreground service and republishes each accepted position
 * as a SpeedRecord over MessagingCenter. A START_SERVICE intent posts the ongoing notification and
 * hooks the geolocator's position and error events. It also subscribes to three messages: start
 * and soft registration restart listening at the driving or non-driving interval from
 * Session.ApplicationParameters, and stop registration stops it. Positions older than 20 minutes,
 * or arriving without a connected user, are dropped. A STOP_SERVICE intent from the notification's
 * action ends the service, and OnDestroy undoes the hooks, subscriptions and notification.
 */
using System;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Support.V4.App;
using JaldaVex.Droid.Services;
using JaldaVex.Models.Internal;
using JaldaVex.Services;
using Plugin.Geolocator;
using Plugin.Geolocator.Abstractions;
using Xamarin.Forms;


namespace JaldaVex.Droid.Services
{
	[Service]
	public class SpeedService : Service
	{


		IGeolocator locator;
		/// <summary>
		/// Starts five minutes in the past and is set to the current time whenever a position is
		/// forwarded.
		/// </summary>
		DateTime lastSpeedDetection = DateTime.Now.AddMinutes(-5);

		/// <summary>
		/// These intervals are in milliseconds. They are filled from Session.ApplicationParameters
		/// when a registration message arrives or a position error occurs, and they stay 0 until
		/// then.
		/// </summary>
		int dataCollectionFrequencyWhileDriving = 0;
		int dataCollectionFrequencyWhileNoDriving = 0;
		bool useGPSprovider = false;

		public override IBinder OnBind(Intent intent)
		{
			return null;
		}


		public override void OnCreate()
		{
			base.OnCreate();
		}


		public override StartCommandResult OnStartCommand(Intent intent, StartCommandFlags flags, int startId)
		{

			try
			{

				// On a sticky restart the system calls this with a null intent. Neither branch
				// then runs, so no handlers or subscriptions are set up again.
				if (intent != null && intent.Action.Equals("JaldaVex.action.START_SERVICE"))
				{
					RegisterForegroundService();

					locator = CrossGeolocator.Current;

					if (locator != null)
					{
						locator.PositionChanged += Locator_PositionChanged;
						locator.PositionError += Locator_PositionError;
					}

					// ascolto l'avvio della registrazione del location dell 'app
					MessagingCenter.Subscribe<object>(this, "MESSAGING_CENTER_LOCATION_START_REGISTRATION", (sender) =>
					{

						// Start and soft registration read the same three parameters and differ
						// only in the interval they restart with: the driving frequency here, the
						// non-driving one below.
						dataCollectionFrequencyWhileDriving = System.Convert.ToInt32(Session.ApplicationParameters["DataCollection_Frequency"].Value);
						dataCollectionFrequencyWhileNoDriving = System.Convert.ToInt32(Session.ApplicationParameters["DataCollection_Frequency_NoDriving"].Value);
						useGPSprovider = System.Convert.ToBoolean(Session.ApplicationParameters["DataCollecton_Location_GPS_Provider"].Value);

						// Only a true value restricts the geolocator to the gps provider; false
						// leaves any earlier provider setting in place.
						if (useGPSprovider)
						{
							GeolocatorImplementation.ProvidersToUse = new[] { "gps" };
							GeolocatorImplementation.ProvidersToUseWhileListening = new[] { "gps" };
						}

						// For example, a DataCollection_Frequency of 5000 restarts listening with
						// a 5-second minimum interval.
						locatorRestart(dataCollectionFrequencyWhileDriving);

					});

					// ascolto per cambio di frequenza di rilevazione della position
					MessagingCenter.Subscribe<object>(this, "MESSAGING_CENTER_LOCATION_SOFT_REGISTRATION", (sender) =>
					{

						dataCollectionFrequencyWhileDriving = System.Convert.ToInt32(Session.ApplicationParameters["DataCollection_Frequency"].Value);
						dataCollectionFrequencyWhileNoDriving = System.Convert.ToInt32(Session.ApplicationParameters["DataCollection_Frequency_NoDriving"].Value);
						useGPSprovider = System.Convert.ToBoolean(Session.ApplicationParameters["DataCollecton_Location_GPS_Provider"].Value);

						if (useGPSprovider)
						{
							GeolocatorImplementation.ProvidersToUse = new[] { "gps" };
							GeolocatorImplementation.ProvidersToUseWhileListening = new[] { "gps" };
						}

						locatorRestart(dataCollectionFrequencyWhileNoDriving);

					});

					// ascolto la dismissione della registrazoine del location dell 'app
					MessagingCenter.Subscribe<object>(this, "MESSAGING_CENTER_LOCATION_STOP_REGISTRATION", (sender) =>
					{
						try
						{
							locator.StopListeningAsync();
						}
						catch
						{ }

					});

				}
				else if (intent != null && intent.Action.Equals("JaldaVex.action.STOP_SERVICE"))
				{
					// Reached from the notification's stop action. StopForeground(true) also
					// removes the notification, and StopSelf(startId) stops the service only if no
					// later start request has arrived.
					StopForeground(true);
					StopSelf(startId);

				}

				// Sticky asks the system to recreate the service after killing it; it is returned
				// on both the success path and the error path.
				return StartCommandResult.Sticky;
			}
			catch (Exception ex)
			{
				Logger.INSTANCE.Log(
					"Error On Start Android Service",
					ex,
					"SpeedService",
					"OnCreate");

				return StartCommandResult.Sticky;

			}
		}



		/// <summary>
		/// Any position error reloads both frequencies and restarts at the driving interval,
		/// whichever interval was active before.
		/// </summary>
		private void Locator_PositionError(object sender, PositionErrorEventArgs e)
		{
			dataCollectionFrequencyWhileDriving = System.Convert.ToInt32(Session.ApplicationParameters["DataCollection_Frequency"].Value);
			dataCollectionFrequencyWhileNoDriving = System.Convert.ToInt32(Session.ApplicationParameters["DataCollection_Frequency_NoDriving"].Value);

			locatorRestart(dataCollectionFrequencyWhileDriving);
		}



		/// <summary>
		/// Callers continue without waiting on this async void method, and its failures, including
		/// unreadable parameters, end in its own catch and are logged. minTime is in milliseconds
		/// and serves as both the minimum update interval and the deferral time.
		/// </summary>
		private async void locatorRestart(int minTime)
		{
			try
			{



				locator.DesiredAccuracy = System.Convert.ToDouble(Session.ApplicationParameters["DataCollecton_Location_Accuracy"].Value);

				if (locator != null)
				{
					// Stopping first replaces the current listener, so a new interval or accuracy
					// takes effect. A failed start reaches the catch below.
					locator.StopListeningAsync();
					// A minimum distance of 0 applies no distance filter, and false leaves heading
					// out.
					await locator.StartListeningAsync(

						TimeSpan.FromMilliseconds(minTime),
						0,
						false,

						new ListenerSettings
						{
							ActivityType = ActivityType.AutomotiveNavigation,
							AllowBackgroundUpdates = true,
							DeferLocationUpdates = true,
							DeferralDistanceMeters = 1,
							DeferralTime = TimeSpan.FromMilliseconds(minTime),
							ListenForSignificantChanges = false,
							PauseLocationUpdatesAutomatically = System.Convert.ToBoolean(Session.ApplicationParameters["DataCollecton_PauseUpdates_Android"].Value)
						}
						);

				}

			}
			catch (Exception ex)
			{
				Logger.INSTANCE.Log(
					"Error On Start Android Service",
					ex,
					"SpeedService",
					"locatorRestart");
			}
		}


		private void Locator_PositionChanged(object sender, PositionEventArgs e)
		{

			// For example, at 10:30 a fix stamped 10:05 is 25 minutes old and is dropped. The fix
			// timestamp is converted to local time to match DateTime.Now.
			DateTime now = DateTime.Now;

			//without GPS is postion is more than 20 minutes old
			// i will not sending anythinc, this is the case of gps off

			if (now.Subtract(e.Position.Timestamp.LocalDateTime).TotalMinutes > 20)
				return;


			// Positions arriving while no user is connected, or with user Id 0, are dropped.
			if (Session.ConnectedUser != null && Session.ConnectedUser.Id != 0)
			{
				lastSpeedDetection = DateTime.Now;
				notifyNewPosition(e.Position);
			}


		}




		/// <summary>
		/// Wraps the position in a SpeedRecord with a local timestamp and broadcasts it on
		/// MessagingCenter; a null position sends nothing.
		/// </summary>
		void notifyNewPosition(Position position)
		{
			try
			{
				if (position != null)
				{
					var speedRecord = new SpeedRecord
					{
						Latitude = position.Latitude,
						Longitude = position.Longitude,
						Speed = position.Speed,
						TimeStamp = position.Timestamp.ToLocalTime().DateTime
					};

					MessagingCenter.Send<object, SpeedRecord>(this, "MESSAGING_CENTER_LOCATION_UPDATE", speedRecord);

				}
			}

			catch (Exception ex)
			{
				Logger.INSTANCE.Log(
					"Error On Start Android Service",
					ex,
					"SpeedService",
					"notifyNewPosition");
			}
		}



		/// <summary>
		/// Android 8 (API 26) and later need a notification channel before a foreground
		/// notification, while older versions use the plain Notification.Builder at maximum
		/// priority. Both branches attach a content intent that opens MainActivity and a stop
		/// action that sends STOP_SERVICE back to this service.
		/// </summary>
		void RegisterForegroundService()
		{
			try
			{
				// impostiamo per android >=8

				if (Build.VERSION.SdkInt >= BuildVersionCodes.O)
				{

					// ---------  chanel builder
					var chan = new NotificationChannel("JaldaVex_CHannel_id", "JaldaVex_NotificationChannel", NotificationImportance.Default);
					var manager = (NotificationManager)GetSystemService(NotificationService);
					manager?.CreateNotificationChannel(chan);


					// ---------  notification builder
					var notificationBuilder = new NotificationCompat.Builder(this, "JaldaVex_CHannel_id");


					Intent intent = new Intent(this, GetType());
					intent.SetAction("JaldaVex.action.STOP_SERVICE");
					PendingIntent pstopServiceIntent = PendingIntent.GetService(this, 0, intent, 0);

					var notification = notificationBuilder.SetContentTitle("JaldaVex")
															  .SetContentText("Pensa solo a guidare...")
															  .SetSmallIcon(Resource.Drawable.android_icon)
															  .SetContentIntent(BuildIntentToShowMainActivity())
															  .SetOngoing(true)
															  .AddAction(Android.Resource.Drawable.IcMenuCloseClearCancel, GetText(Resource.String.NotificationServiceStopAction), pstopServiceIntent)
															  .Build();

					// Enlist this instance of the service as a foreground service
					StartForeground(973421462,  notification);
				}
				else
				{
					// ---------  notification builder
					var builder = new Notification.Builder(this);

					//---------- 
					var notification = builder.SetContentTitle("JaldaVex")
											  .SetContentText("Pensa solo a guidare...")
											  .SetSmallIcon(Resource.Drawable.android_icon)
											  .SetPriority((int)NotificationPriority.Max)
											  .SetContentIntent(BuildIntentToShowMainActivity())
											  .SetOngoing(true)
											  .AddAction(BuildStopServiceAction())
											  .Build();
					// Enlist this instance of the service as a foreground service
					StartForeground(973421462, notification);

				}
			}

			catch (Exception ex)
			{
				Logger.INSTANCE.Log(
					"Error On Start Android Service",
					ex,
					"SpeedService",
					"RegisterForegroundService");
			}
		}


		/// <summary>
		/// Builds the stop action for the pre-Android 8 branch; it targets this service with the
		/// STOP_SERVICE action that OnStartCommand handles.
		/// </summary>
		Notification.Action BuildStopServiceAction()
		{

			Intent intent = new Intent(this, GetType());
			intent.SetAction("JaldaVex.action.STOP_SERVICE");
			PendingIntent pstopServiceIntent = PendingIntent.GetService(this, 0, intent, 0);
			Notification.Action.Builder builder = new Notification.Action.Builder(Android.Resource.Drawable.IcMenuCloseClearCancel, GetText(Resource.String.NotificationServiceStopAction), pstopServiceIntent);
			return builder.Build();

		}

		/// <summary>
		/// SingleTop reuses a MainActivity already on top instead of stacking a new one, and
		/// UpdateCurrent refreshes the extras of an existing matching PendingIntent.
		/// </summary>
		PendingIntent BuildIntentToShowMainActivity()
		{
			Intent intent = new Intent(this, typeof(MainActivity));
			intent.SetAction("JaldaVex.action.MAIN_ACTIVITY");
			intent.SetFlags(ActivityFlags.SingleTop);
			intent.PutExtra("has_service_been_started", true);
			PendingIntent pintent = PendingIntent.GetActivity(this, 0, intent, PendingIntentFlags.UpdateCurrent);

			return pintent;
		}


		public override void OnDestroy()
		{
			try
			{

				// The location listening, its handlers and the registration messages end with the
				// service.
				if (locator != null)
				{
					locator.PositionChanged -= Locator_PositionChanged;
					locator.PositionError -= Locator_PositionError;
					locator.StopListeningAsync();
				}
				MessagingCenter.Unsubscribe<object>(this, "MESSAGING_CENTER_LOCATION_START_REGISTRATION");
				MessagingCenter.Unsubscribe<object>(this, "MESSAGING_CENTER_LOCATION_SOFT_REGISTRATION");
				MessagingCenter.Unsubscribe<object>(this, "MESSAGING_CENTER_LOCATION_STOP_REGISTRATION");

				// cancel the notity
				var notificationManager = (NotificationManager)GetSystemService(NotificationService);
				// This is the same id that RegisterForegroundService passed to StartForeground.
				notificationManager.Cancel(973421462);

			}
			catch (Exception ex)
			{
				Logger.INSTANCE.Log(
					"Error On Start Android Service",
					ex,
					"SpeedService",
					"OnDestroy");
			}

			// Called outside the try so that the base cleanup runs even when the steps above
			// throw.
			base.OnDestroy();
		}
	}
}
