// Stands in for Plugin.Settings (Xam.Plugins.Settings): a key/value store kept as JSON in a file of the
// app's data folder, so values last across runs. Only the members the app calls.
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using Plugin.Settings.Abstractions;

namespace Plugin.Settings.Abstractions
{
	public interface ISettings
	{
		T GetValueOrDefault<T>(string key, T defaultValue);
		/// <summary>Lets callers pass a null default without naming the type.</summary>
		string GetValueOrDefault(string key, string defaultValue);
		bool AddOrUpdateValue<T>(string key, T value);
		void Remove(string key);
	}
}

namespace Plugin.Settings
{
	public static class CrossSettings
	{
		static ISettings current;

		/// <summary>
		/// Settings.json in LocalApplicationData (the phone stand-in points it at the phone's data folder).
		/// </summary>
		public static ISettings Current => current ?? (current = new FileSettings(Path.Combine(
			Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create), "Settings.json")));
	}

	/// <summary>
	/// Each value is stored as its JSON text; the whole file is rewritten on every change.
	/// </summary>
	sealed class FileSettings : ISettings
	{
		readonly string path;
		readonly Dictionary<string, string> values;

		public FileSettings(string path)
		{
			this.path = path;
			values = File.Exists(path) ? JsonConvert.DeserializeObject<Dictionary<string, string>>(File.ReadAllText(path)) : new Dictionary<string, string>();
		}

		public T GetValueOrDefault<T>(string key, T defaultValue)
		{
			lock (values)
				return values.TryGetValue(key, out var json) ? JsonConvert.DeserializeObject<T>(json, new JsonSerializerSettings { DateParseHandling = DateParseHandling.None }) : defaultValue;
		}

		public bool AddOrUpdateValue<T>(string key, T value)
		{
			lock (values)
			{
				values[key] = JsonConvert.SerializeObject(value);
				Save();
			}
			return true;
		}

		public void Remove(string key)
		{
			lock (values)
				if (values.Remove(key))
					Save();
		}

		void Save()
		{
			File.WriteAllText(path, JsonConvert.SerializeObject(values, Formatting.Indented));
		}

		public string GetValueOrDefault(string key, string defaultValue) => GetValueOrDefault<string>(key, defaultValue);
	}
}
