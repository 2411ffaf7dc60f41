using Plugin.FirebasePushNotification;
using Xamarin.Forms;

namespace EmergencyAlert
{
	public class App : Application
	{
		/// <summary>
		/// Opened once per launch, in the file the platform's IFileHelper names.
		/// </summary>
		public static DatabaseManager Database { get; private set; }

		public App ()
		{
			Database = new DatabaseManager (DependencyService.Get<IFileHelper> ().GetLocalFilePath ("EmergencyAlert.db3"));
			// Each token the push service issues registers this device with the server.
			CrossFirebasePushNotification.Current.OnTokenRefresh += (s, p) => BusinessLogic.SharedInstance ().RegisterDevice (p.Token).DoNotWait ();

			// The disclaimer is shown until it has been accepted once.
			if (Helpers.Settings.FirstTimeLaunch) {
				MainPage = new DisclaimerPage ();
			} else {
				MainPage = new EmergencyAlertPage ();
			}
		}
	}
}
