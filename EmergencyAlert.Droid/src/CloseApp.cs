using EmergencyAlert.Droid;
using Xamarin.Forms;

[assembly: Dependency (typeof (CloseApp))]
namespace EmergencyAlert.Droid
{
	public class CloseApp : ICloseApp
	{
		// Ends the app through the platform, as finishing the activity does.
		public void CloseApplication ()
		{
			Application.Current.Quit ();
		}
	}
}
