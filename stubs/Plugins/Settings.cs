// Stand-in for Xam.Plugins.Settings: a key/value store kept as JSON in the file named by JALDAVEX_SETTINGS.
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using Plugin.Settings.Abstractions;

namespace Plugin.Settings.Abstractions
{
	public interface ISettings
	{
		string GetValueOrDefault(string key, string defaultValue);
		bool GetValueOrDefault(string key, bool defaultValue);
		bool AddOrUpdateValue(string key, string value);
		bool AddOrUpdateValue(string key, bool value);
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
		// Strings come back as strings, even those that look like dates.
		static readonly JsonSerializerSettings Reading = new JsonSerializerSettings { DateParseHandling = DateParseHandling.None };

		string path;
		Dictionary<string, object> values;

		// The file is looked up on every access, so a host that points JALDAVEX_SETTINGS at another
		// file gets that file's values.
		Dictionary<string, object> Values()
		{
			var current = Environment.GetEnvironmentVariable("JALDAVEX_SETTINGS");
			if (string.IsNullOrEmpty(current))
				current = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".jaldavex", "settings.json");
			if (values == null || current != path)
			{
				path = current;
				values = File.Exists(path) ? JsonConvert.DeserializeObject<Dictionary<string, object>>(File.ReadAllText(path), Reading) : null;
				values = values ?? new Dictionary<string, object>();
			}
			return values;
		}

		object Get(string key)
		{
			lock (this)
				return Values().TryGetValue(key, out var value) ? value : null;
		}

		bool Set(string key, object value)
		{
			lock (this)
			{
				var all = Values();
				if (value == null)
					all.Remove(key);
				else
					all[key] = value;
				var dir = Path.GetDirectoryName(Path.GetFullPath(path));
				Directory.CreateDirectory(dir);
				File.WriteAllText(path, JsonConvert.SerializeObject(all, Formatting.Indented));
				return true;
			}
		}

		public string GetValueOrDefault(string key, string defaultValue) => Get(key) as string ?? defaultValue;

		public bool GetValueOrDefault(string key, bool defaultValue) => Get(key) is bool value ? value : defaultValue;

		public bool AddOrUpdateValue(string key, string value) => Set(key, value);

		public bool AddOrUpdateValue(string key, bool value) => Set(key, value);
	}
}
