// Stand-in for Xam.Plugin.Connectivity: the network is up unless the host says otherwise.
namespace Plugin.Connectivity
{
	public static class CrossConnectivity
	{
		public static bool IsSupported => true;

		public static ConnectivityImplementation Current { get; } = new ConnectivityImplementation();
	}

	public class ConnectivityImplementation
	{
		// Settable so the host can take the network away.
		public bool IsConnected { get; set; } = true;
	}
}
