// Stand-in for Android.OS, Android.Runtime, Android.Locations and Android.Resource (Mono.Android) as plain .NET.
using System;

namespace Android.OS
{
	public class Bundle { }

	public interface IBinder { }

	public enum BuildVersionCodes { JellyBeanMr2 = 18, O = 26 }

	public static class Build
	{
		public static class VERSION
		{
			public static BuildVersionCodes SdkInt => BuildVersionCodes.O;
		}
	}

	[Flags] public enum WakeLockFlags { Partial = 1 }

	public class PowerManager
	{
		internal static readonly PowerManager Instance = new PowerManager();

		public WakeLock NewWakeLock(WakeLockFlags levelAndFlags, string tag) => new WakeLock();

		public class WakeLock
		{
			public bool IsHeld { get; private set; }
			public void Acquire() => IsHeld = true;
			public void Release() => IsHeld = false;
		}
	}
}

namespace Android.Runtime
{
	public enum JniHandleOwnership { DoNotTransfer = 0, TransferLocalRef = 1 }

	public static class ResourceIdManager
	{
		// The designer's ids are final here: there is no library resource to renumber.
		public static void UpdateIdValues() { }
	}
}

namespace Android.Locations
{
	public class LocationManager { }
}

namespace Android
{
	public static class Resource
	{
		public static class Drawable
		{
			// aapt resource value: 0x01080038
			public const int IcMenuCloseClearCancel = 17301560;
		}
	}
}
