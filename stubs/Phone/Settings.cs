// Stand-in for the Plugin.Settings NuGet plugin (not served): a key-value store kept as JSON in
// settings.json in the phone's data folder, so values outlive a restart.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using Newtonsoft.Json;
using PhoneStandIn;
using Plugin.Settings.Abstractions;

namespace Plugin.Settings.Abstractions
{
	public interface ISettings
	{
		T GetValueOrDefault<T>(string key, T defaultValue);
		bool AddOrUpdateValue<T>(string key, T value);
	}
}

namespace Plugin.Settings
{
	public static class CrossSettings
	{
		public static ISettings Current { get; } = new FileSettings();
	}

	class FileSettings : ISettings
	{
		static readonly object fileLock = new object();

		/// <summary>
		/// Values are kept as strings in this JSON file, whereas the plugin stores them in the
		/// app's shared preferences on Android.
		/// </summary>
		static string FilePath => Path.Combine(Phone.DataFolder, "settings.json");

		static Dictionary<string, string> Read()
		{
			return File.Exists(FilePath)
				? JsonConvert.DeserializeObject<Dictionary<string, string>>(File.ReadAllText(FilePath))
				: new Dictionary<string, string>();
		}

		public T GetValueOrDefault<T>(string key, T defaultValue)
		{
			lock (fileLock) {
				return Read().TryGetValue(key, out var stored) && stored != null
					? (T)Convert.ChangeType(stored, typeof(T), CultureInfo.InvariantCulture)
					: defaultValue;
			}
		}

		public bool AddOrUpdateValue<T>(string key, T value)
		{
			lock (fileLock) {
				var values = Read();
				values[key] = Convert.ToString(value, CultureInfo.InvariantCulture);
				Directory.CreateDirectory(Phone.DataFolder);
				File.WriteAllText(FilePath, JsonConvert.SerializeObject(values));
				return true;
			}
		}
	}
}
