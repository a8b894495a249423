// Stand-in for the FreshLogicStudios ConfigurationManager, which can't be had from any registry.
// It hands the work on to System.Configuration: the appSettings of the running exe's own config
// file (ppcmpdc.exe.config beside ppcmpdc.exe).
using System.Configuration;

namespace FreshLogicStudios.Atlas.Mobile.PocketPC
{
    public static class ConfigurationManager
    {
        private static Configuration config = System.Configuration.ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None);

        /// <summary>
        /// The stored string, or defaultValue when the key is absent.
        /// </summary>
        public static string get(string key, string defaultValue)
        {
            KeyValueConfigurationElement setting = config.AppSettings.Settings[key];
            return setting == null ? defaultValue : setting.Value;
        }

        /// <summary>
        /// Writes the configuration back to the file it was read from. Mono drops the unmodified
        /// sections on a partial save, so the whole of it is written.
        /// </summary>
        public static void Save()
        {
            config.Save(ConfigurationSaveMode.Full);
        }
    }
}
