using System.IO;
using EmergencyAlert.Droid;
using PhoneStandIn;
using Xamarin.Forms;

[assembly: Dependency (typeof (FileHelper))]
namespace EmergencyAlert.Droid
{
	public class FileHelper : IFileHelper
	{
		// The app's own data folder, as Android's personal folder would be.
		public string GetLocalFilePath (string filename)
		{
			return Path.Combine (Phone.DataFolder, filename);
		}
	}
}
