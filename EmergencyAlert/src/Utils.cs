using System.Threading.Tasks;
using Xamarin.Forms;

namespace EmergencyAlert
{
	public static class Utils
	{
		public static bool IsAndroid {
			get { return Device.RuntimePlatform == Device.Android; }
		}

		/// <summary>
		/// Starts the task and forgets it; a fault is observed and dropped so it cannot tear down
		/// the app.
		/// </summary>
		public static async void DoNotWait (this Task task)
		{
			try {
				await task;
			} catch {
			}
		}
	}

	public static class Enums
	{
		public enum DeviceType
		{
			Android,
			iOS
		}
	}
}
