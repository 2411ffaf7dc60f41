/*
 * Exposes typed, app-wide values kept in the Plugin.Settings store, so they persist between
 * launches. Each public property reads its own string key with GetValueOrDefault, which returns
 * the matching default until a value has been written, and writes with AddOrUpdateValue. The class
 * itself holds no state: every get and set goes to CrossSettings.Current. A value set through a
 * property in one part of the app is therefore seen by any other code that reads the same
 * property.
 */
using Plugin.Settings;
using Plugin.Settings.Abstractions;

namespace EmergencyAlert.Helpers
{
    public static class Settings
    {
        /// <summary>
        /// These strings are the stored identifiers, so renaming one leaves earlier saved values
        /// unreachable and the property falls back to its default.
        /// </summary>
        private const string SettingsKey = "settings_key";
        private const string DeviceTokenKey = "token_key";
        private const string DeviceTypeKey = "type_key";
        private const string NotificationBadgeKey = "badge_key";
        private const string NewNotificationKey = "new_notification_key";
        private const string FirstTimeLaunchKey = "launch_key";
        private const string RefreshKey = "refresh_key";
        private const string OpenDetailPageKey = "opendetailpage_key";

        /// <summary>
        /// Defaults are only returned while a key has never been written; the getters do not store
        /// them.
        /// </summary>
        private static readonly string SettingsDefault = string.Empty;
        private static readonly string DeviceTokenDefault = string.Empty;
        private static readonly string DeviceTypeDefault = string.Empty;
        private static readonly int NotificationBadgeDefault = 0;
        private static readonly bool NewNotificationDefault = false;
        /// <summary>
        /// FirstTimeLaunch is the only flag that defaults to true, so a fresh install reads true
        /// until some code sets it to false.
        /// </summary>
        private static readonly bool FirstTimeLaunchDefault = true;
        private static readonly bool RefreshDefault = false;
        private static readonly bool OpenDetailPageDefault = false;

        /// <summary>
        /// Resolved on every access rather than cached, so each property goes through the plugin's
        /// current instance.
        /// </summary>
        private static ISettings AppSettings
        {
            get
            {
                return CrossSettings.Current;
            }
        }

        public static string GeneralSettings
        {
            get
            {
                return AppSettings.GetValueOrDefault<string>(SettingsKey, SettingsDefault);
            }
            set
            {
                // Writing replaces any earlier value under the same key rather than adding a
                // second entry.
                AppSettings.AddOrUpdateValue<string>(SettingsKey, value);
            }
        }

        public static string DeviceToken
        {
            get
            {
                return AppSettings.GetValueOrDefault<string>(DeviceTokenKey, DeviceTokenDefault);
            }
            set
            {
                AppSettings.AddOrUpdateValue<string>(DeviceTokenKey, value);
            }
        }

        public static string DeviceType
        {
            get
            {
                return AppSettings.GetValueOrDefault<string>(DeviceTypeKey, DeviceTypeDefault);
            }
            set
            {
                AppSettings.AddOrUpdateValue<string>(DeviceTypeKey, value);
            }
        }

        /// <summary>
        /// Stored as an int under its own key and read as 0 until written; the setter stores
        /// whatever it is given, including negative numbers.
        /// </summary>
        public static int NotificationBadgeNumber
        {
            get
            {
                return AppSettings.GetValueOrDefault<int>(NotificationBadgeKey, NotificationBadgeDefault);
            }
            set
            {
                AppSettings.AddOrUpdateValue<int>(NotificationBadgeKey, value);
            }
        }

        public static bool NewNotificationReceived
        {
            get
            {
                return AppSettings.GetValueOrDefault<bool>(NewNotificationKey, NewNotificationDefault);
            }
            set
            {
                AppSettings.AddOrUpdateValue<bool>(NewNotificationKey, value);
            }
        }

        public static bool FirstTimeLaunch
        {
            get
            {
                return AppSettings.GetValueOrDefault<bool>(FirstTimeLaunchKey, FirstTimeLaunchDefault);
            }
            set
            {
                AppSettings.AddOrUpdateValue<bool>(FirstTimeLaunchKey, value);
            }
        }

        public static bool StartRefresh
        {
            get
            {
                return AppSettings.GetValueOrDefault<bool>(RefreshKey, RefreshDefault);
            }
            set
            {
                AppSettings.AddOrUpdateValue<bool>(RefreshKey, value);
            }
        }

        public static bool OpenAlertDetailPage
        {
            get
            {
                return AppSettings.GetValueOrDefault<bool>(OpenDetailPageKey, OpenDetailPageDefault);
            }
            set
            {
                AppSettings.AddOrUpdateValue<bool>(OpenDetailPageKey, value);
            }
        }
    }
}
