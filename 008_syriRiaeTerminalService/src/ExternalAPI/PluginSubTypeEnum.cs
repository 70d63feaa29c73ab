namespace syriRia.eTerminalService.ExternalAPI
{
    /// <summary>
    /// Target system of a plugin. Spellings of one meaning share one value; "not set" is 0.
    /// Also compiled into the setup (C# 7.3).
    /// </summary>
    public enum PluginSubTypeEnum
    {
        None = 0,
        NotSpecified = None,
        NotDefined = None,
        undefined = None,
        unknown = None,
        pvsDataLayer = 1,
        medorganizerDataLayer = 2,
        medorganizer = medorganizerDataLayer,
        iXIDataLayer = 3,
        medatixxDataLayer = 4,
        xconceptDataLayer = 5,
        m1DataLayer = 6,
        TVS = 7,
        WaitingTimeBoardSmall = 8,
        samedi = 9,
        KIEFERREFERRAL = 10,
        ETerminal = 11,
        PST_DATA = 12,
    }
}
