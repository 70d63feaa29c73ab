using syriRia.eTerminalService.Configlayer.FileSystemConfigs.Files;
using Newtonsoft.Json.Linq;

namespace syriRia.eTerminalService.Configlayer.FileSystemConfigs.SettingsVersionConverter
{
    /// <summary>
    /// Splits the single font-scaling option into separate options for the left and the right panel
    /// </summary>
    internal static class DummyPluginConfigFile_20230714
    {
        public static int MirgrationTarget = 20230714;

        public static BaseSettingsFile HandleUpgrade(
            JObject currentFileSettingsState,
            DummyPluginConfigFile defaultConfig,
            int currentSettingsVersionCode,
            int targetVersionCode,
            string settingsFolderPath,
            JObject currentMergedSettingsState)
        {
            var migratedSettingsFile = currentMergedSettingsState.ToObject<DummyPluginConfigFile>();
            // The old single factor is copied into both panels, so the display looks the same
            // after the split. For example, 1.2 gives 1.2 for the left panel and 1.2 for the
            // right.
            var FontSizeFactor = currentFileSettingsState.SelectToken("UIWaitingRoomOptions.FontSizeModifier");

            // This field is always reset to the default value, whatever the file held before.
            migratedSettingsFile.UIWaitingRoomOptions.MaxMediaDisplayEntryBeforeAutoReset = defaultConfig.UIWaitingRoomOptions.MaxMediaDisplayEntryBeforeAutoReset;
            // A file older than the waiting-room options has no factor and keeps the defaults.
            if (FontSizeFactor != null)
            {
                migratedSettingsFile.UIWaitingRoomOptions.LeftPanel_FontSizeModifier = (double)FontSizeFactor;
                migratedSettingsFile.UIWaitingRoomOptions.RightPanel_FontSizeModifier = (double)FontSizeFactor;
            }

            migratedSettingsFile.SettingsVersionCode = MirgrationTarget.ToString();
            return migratedSettingsFile;
        }
    }
}
