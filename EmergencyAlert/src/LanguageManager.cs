/*
 * Picks the app language and looks up translated strings. It uses a stored preference first, then
 * the device language.
 */
using System.Globalization;
using System.Reflection;
using System.Resources;

using Plugin.Settings;
using Plugin.Settings.Abstractions;
using Xamarin.Forms;

namespace EmergencyAlert
{
	public class LanguageManager
	{
		private readonly string PREFERRED_LANGUAGE = "PREFERRED_LANGUAGE";
		private string cachedLanguage;

		/// <summary>
		/// A single shared instance, built on first use of the class. Its constructor sets the
		/// resource culture and overrides the platform locale.
		/// </summary>
		private static readonly LanguageManager _singleton = new LanguageManager();
		public static LanguageManager SharedInstance()
		{
			return _singleton;
		}

		public LanguageManager()
		{
			// Null here means no preference was ever saved.
			string prelang = CrossSettings.Current.GetValueOrDefault<string>(PREFERRED_LANGUAGE, null);
			if (prelang != null) {
				cachedLanguage = prelang;
			} else {
				cachedLanguage = GetDeviceLanguage ();
			}

			i18n.AppResources.Culture = new CultureInfo (cachedLanguage);
			DependencyService.Get<ILocale>().OverideLocale (cachedLanguage);
		}

		public static void SetLocale()
		{
			DependencyService.Get<ILocale>().SetLocale();
		}

		/// <summary>
		/// Only saves the choice. cachedLanguage and the culture are set only in the constructor,
		/// so the shared instance keeps its first language until a new one is built.
		/// </summary>
		public void OverrideLanguage(string lang)
		{
			CrossSettings.Current.AddOrUpdateValue(PREFERRED_LANGUAGE, lang);
		}

		public string GetDeviceLanguage()
		{
			return DependencyService.Get<ILocale>().GetCurrent();
		}

		public string Localize(string key, string comment)
		{
			// Builds the resource manager on every call and looks up the key in the cached
			// language, not the thread's culture.
			var resource = new ResourceManager("EmergencyAlert.i18n.AppResources", typeof(LanguageManager).GetTypeInfo().Assembly);

			return resource.GetString(key, new CultureInfo(cachedLanguage));
		}


	}
}
