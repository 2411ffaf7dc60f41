using System;
using System.IO;
using PhoneStandIn;
using Plugin.FirebasePushNotification;

namespace EmergencyAlert.Droid
{
	/// <summary>
	/// The start: what MainActivity.OnCreate does on a device, with the stand-in phone as the
	/// platform. Lines typed on standard input are the user's taps.
	/// </summary>
	public class MainActivity
	{
		public static void Main (string[] args)
		{
			string server = args.Length > 0 ? args[0] : Environment.GetEnvironmentVariable ("ALERTS_SERVER_URL");
			string data = Environment.GetEnvironmentVariable ("EMERGENCY_ALERT_DATA")
				?? Path.Combine (Environment.GetFolderPath (Environment.SpecialFolder.LocalApplicationData), "EmergencyAlert");
			var phone = Start (server ?? "http://127.0.0.1:3008/", data, Console.Out);
			string line;
			while (!phone.Closed && (line = Console.ReadLine ()) != null) {
				phone.Do (line);
			}
		}

		/// <summary>
		/// Points the app at the server, initialises the platform and the plugins, and loads the app.
		/// </summary>
		public static Phone Start (string serverUrl, string dataFolder, TextWriter screen)
		{
			Constant.SERVER_URL = serverUrl.TrimEnd ('/') + "/";
			Constant.API_URL = Constant.SERVER_URL + "api/";
			var phone = new Phone (dataFolder, screen);
			CrossFirebasePushNotification.Initialize ();
			phone.Start (new App ());
			return phone;
		}
	}
}
