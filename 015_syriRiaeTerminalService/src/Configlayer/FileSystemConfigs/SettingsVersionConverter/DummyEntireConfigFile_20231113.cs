namespace syriRia.eTerminalService.Configlayer.FileSystemConfigs.SettingsVersionConverter
{
    /// <summary>
    /// The version every part of a settings bundle has to carry to count as latest
    /// </summary>
    internal static class DummyEntireConfigFile_20231113
    {
        public static int MirgrationTarget = 20231113;
    }
}
