// Stand-in for the Plugin.Connectivity NuGet plugin (not served): reports the machine's network
// state, and can be switched off and on as a phone's airplane mode can.
using System.Net.NetworkInformation;

namespace Plugin.Connectivity
{
	public static class CrossConnectivity
	{
		public static Connectivity Current { get; } = new Connectivity();
	}

	public class Connectivity
	{
		bool? airplaneMode;

		public bool IsConnected {
			get { return airplaneMode.HasValue ? !airplaneMode.Value : NetworkInterface.GetIsNetworkAvailable(); }
			set { airplaneMode = !value; }
		}
	}
}
