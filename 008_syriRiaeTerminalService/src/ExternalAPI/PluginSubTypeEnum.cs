namespace syriRia.eTerminalService.ExternalAPI
{
    /// <summary>
    /// Target system of a plugin; "not set" is 0.
    /// Also compiled into the setup (C# 7.3).
    /// </summary>
    public enum PluginSubTypeEnum
    {
        None = 0,
        pvsDataLayer = 1,
        medorganizerDataLayer = 2,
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
