/*
 * Keeps the UI culture in effect when this class is first used, and switches the current and
 * default thread UI culture to a named culture or back to that one.
 */
using System.Globalization;
using EmergencyAlert.Droid;
using Xamarin.Forms;

[assembly: Dependency (typeof (Locale))]
namespace EmergencyAlert.Droid
{
	public class Locale : ILocale
	{
		// The device's language, read before the app changes the process's culture.
		static readonly string deviceLanguage = CultureInfo.CurrentUICulture.Name;

		public string GetCurrent ()
		{
			return deviceLanguage;
		}

		public void OverideLocale (string lang)
		{
			CultureInfo.DefaultThreadCurrentUICulture = CultureInfo.CurrentUICulture = new CultureInfo (lang);
		}

		public void SetLocale ()
		{
			OverideLocale (deviceLanguage);
		}
	}
}
