using syriRia.eTerminalService.Configlayer.FileSystemConfigs.Files;
using Newtonsoft.Json.Linq;

namespace syriRia.eTerminalService.Configlayer.FileSystemConfigs.SettingsVersionConverter
{
    /// <summary>
    /// Adds the interval at which the room translations are read from the practice software (one hour by default)
    /// </summary>
    internal static class DummyPluginConfigFile_20220308
    {
        public static int MirgrationTarget = 20220308;

        public static BaseSettingsFile HandleUpgrade(
            JObject currentFileSettingsState,
            DummyPluginConfigFile defaultConfig,
            int currentSettingsVersionCode,
            int targetVersionCode,
            JObject currentMergedSettingsState)
        {
            var migratedSettingsFile = currentMergedSettingsState.ToObject<DummyPluginConfigFile>();
            // A zero interval means the file was written before the setting existed.
            if (migratedSettingsFile.UpdateRoomTranslationSourceTime.TotalMilliseconds == 0)
            {
                migratedSettingsFile.UpdateRoomTranslationSourceTime = defaultConfig.UpdateRoomTranslationSourceTime;
            }
            migratedSettingsFile.SettingsVersionCode = MirgrationTarget.ToString();
            return migratedSettingsFile;
        }
    }
}
