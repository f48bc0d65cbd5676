/*
 * On each received broadcast, holds a partial wake lock, which keeps the CPU running while the
 * screen is off, for only as long as one background log entry takes to write.
 */
using System;
using Android.App;
using Android.Content;
using Android.OS;
using JaldaVex.Services;

namespace JaldaVex.Droid.Services
{


	[BroadcastReceiver]
	public class BackgroundReceiver : BroadcastReceiver
	{
		public override void OnReceive(Context context, Intent intent)
		{

			//Get the WakeLock to prevent the device from shutting down
			PowerManager pm = (PowerManager)context.GetSystemService(Context.PowerService);
			PowerManager.WakeLock wl = pm.NewWakeLock(WakeLockFlags.Partial, nameof(BackgroundReceiver));
			wl.Acquire();

			// The Exception passed here is never thrown, so it carries no stack trace.
			Logger.INSTANCE.Log(
					"Tracciamento in background",
					new Exception(),
					"Background",
					"OnReceive");

			// Release wakelock
			wl.Release();




		}
	}
}
