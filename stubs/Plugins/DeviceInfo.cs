// Stand-in for Xam.Plugin.DeviceInfo: an Android device with a fixed version.
using Plugin.DeviceInfo.Abstractions;

namespace Plugin.DeviceInfo.Abstractions
{
	public enum Platform
	{
		Unknown,
		Android,
		iOS
	}

	public interface IDeviceInfo
	{
		Platform Platform { get; }
		string Version { get; }
	}
}

namespace Plugin.DeviceInfo
{
	public static class CrossDeviceInfo
	{
		public static bool IsSupported => true;

		public static IDeviceInfo Current { get; } = new AndroidDevice();

		class AndroidDevice : IDeviceInfo
		{
			public Platform Platform => Platform.Android;
			public string Version => "9.0";
		}
	}
}
