namespace syriRia.eTerminalService.ExternalAPI
{
    /// <summary>
    /// Kind of plugin. Spellings of one meaning share one value.
    /// </summary>
    public enum PluginTypeEnum
    {
        None = 0,
        Base = None,
        PVS = 1,
        pvsDataLayer = PVS,
        Stats = 2,
        AdditionalSettings = Stats,
        TYPE_OTHER = 3,
    }
}
