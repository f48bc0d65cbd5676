/*
 * Wraps the cross-platform settings plugin to persist a single string under one fixed key,
 * returning an empty string when nothing has been stored.
 */
using Plugin.Settings;
using Plugin.Settings.Abstractions;

namespace JaldaVex.Helpers
{
	public static class Settings
	{
		private const string SettingsKey = "settings_key";
		static readonly string SettingsDefault = string.Empty;

		#region PROPIERTIES

		static ISettings AppSettings
		{
			get
			{
				return CrossSettings.Current;
			}
		}

		public static string GeneralSettings
		{
			get {
				return AppSettings.GetValueOrDefault(SettingsKey, SettingsDefault);
			}
			set {
				AppSettings.AddOrUpdateValue(SettingsKey, value);
			}
		}

		#endregion
	}
}
