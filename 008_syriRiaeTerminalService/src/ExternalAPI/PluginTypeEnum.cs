namespace syriRia.eTerminalService.ExternalAPI
{
    /// <summary>
    /// Kind of plugin.
    /// </summary>
    public enum PluginTypeEnum
    {
        None = 0,
        PVS = 1,
        Stats = 2,
        TYPE_OTHER = 3,
    }
}
