using syriRia.eTerminalService.Configlayer.FileSystemConfigs.Files;
using Newtonsoft.Json.Linq;
using System.Collections.Generic;

namespace syriRia.eTerminalService.Configlayer.FileSystemConfigs.SettingsVersionConverter
{
    /// <summary>
    /// Adds the static UI texts that are new in the defaults, and the news tab, switched on
    /// </summary>
    internal static class DummyClientConfigFile_20220601
    {
        public static int MirgrationTarget = 20220601;

        public static BaseSettingsFile HandleUpgrade(
            JObject currentFileSettingsState,
            DummyClientConfigFile defaultConfig,
            int currentSettingsVersionCode,
            int targetVersionCode,
            JObject currentMergedSettingsState)
        {
            var migratedSettingsFile = currentMergedSettingsState.ToObject<DummyClientConfigFile>();
            if (migratedSettingsFile.StaticUILanguages == null)
            {
                migratedSettingsFile.StaticUILanguages = new Dictionary<string, Dictionary<string, string>>();
            }
            // Texts the practice has edited keep their value; only missing keys are added.
            ConfigUtility.AddMissingKeysToDic(defaultConfig.StaticUILanguages, migratedSettingsFile.StaticUILanguages);
            if (migratedSettingsFile.UIOptions != null)
            {
                migratedSettingsFile.UIOptions.ShowNewsTab = defaultConfig.UIOptions.ShowNewsTab;
            }
            migratedSettingsFile.SettingsVersionCode = MirgrationTarget.ToString();
            return migratedSettingsFile;
        }
    }
}
