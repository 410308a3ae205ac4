/*
 * Reads, writes and removes single appSettings entries in the program's own .exe.config. Each call
 * opens the file afresh and saves each change at once, so the next getValue sees it.
 */
using System.Configuration;

namespace CydeVo
{
    /// <summary>
    /// The program's appSettings, read from and saved to its .exe.config, so a setting outlasts a
    /// restart.
    /// </summary>
    public static class AppConfig
    {
        private static Configuration Open()
        {
            return ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None);
        }

        public static string getValue(string key)
        {
            // A key that is absent gives null.
            return Open().AppSettings.Settings[key]?.Value;
        }

        public static void setValue(string key, string value)
        {
            Configuration config = Open();
            // Removing first makes the new value replace an old one rather than being joined to it
            // by Add.
            config.AppSettings.Settings.Remove(key);
            config.AppSettings.Settings.Add(key, value);
            config.Save(ConfigurationSaveMode.Modified);
        }

        public static void removeValue(string key)
        {
            Configuration config = Open();
            config.AppSettings.Settings.Remove(key);
            config.Save(ConfigurationSaveMode.Modified);
        }
    }
}
