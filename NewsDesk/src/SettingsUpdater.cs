using System;
using System.IO;

namespace NewsDesk
{
	/// <summary>
	/// Carries settings over from an older version: each settings file missing from the user
	/// settings folder is copied from the newest version folder below it that holds one.
	/// </summary>
	public class SettingsUpdater
	{
		private static readonly string[] SettingsFiles = { "Preferences.xml", "Subscriptions.xml", "NewsIsFree.xml" };

		private SettingsUpdater() { }

		public static void MigrateSettings(string userSettingsPath)
		{
			if (!Directory.Exists(userSettingsPath))
				return;
			foreach (string name in SettingsFiles)
			{
				string target = Path.Combine(userSettingsPath, name);
				if (File.Exists(target))
					continue;
				Version newest = null;
				string source = null;
				foreach (string folder in Directory.GetDirectories(userSettingsPath))
				{
					Version version;
					string candidate = Path.Combine(folder, name);
					if (Version.TryParse(Path.GetFileName(folder), out version) && File.Exists(candidate)
						&& (newest == null || version > newest))
					{
						newest = version;
						source = candidate;
					}
				}
				if (source != null)
					File.Copy(source, target);
			}
		}
	}
}
