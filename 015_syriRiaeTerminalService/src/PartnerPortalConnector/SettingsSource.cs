namespace syriRia.eTerminalService.PartnerPortalConnector
{
    /// <summary>
    /// Where a settings change comes from.
    /// </summary>
    public enum SettingsSource
    {
        Local
    }
}
