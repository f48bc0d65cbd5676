// Stand-in for Xam.Plugin.Battery: full and charging unless the host says otherwise.
using Plugin.Battery.Abstractions;

namespace Plugin.Battery.Abstractions
{
	public enum BatteryStatus
	{
		Charging,
		Discharging,
		Full,
		NotCharging,
		Unknown
	}
}

namespace Plugin.Battery
{
	public static class CrossBattery
	{
		public static bool IsSupported => true;

		public static BatteryImplementation Current { get; } = new BatteryImplementation();
	}

	public class BatteryImplementation
	{
		// Both settable by the host.
		public int RemainingChargePercent { get; set; } = 100;
		public BatteryStatus Status { get; set; } = BatteryStatus.Charging;
	}
}
