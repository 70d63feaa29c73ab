namespace syriRia.eTerminalService.PartnerPortalConnector
{
    /// <summary>
    /// What a settings change asks the service to do.
    /// </summary>
    public enum SettingsAction
    {
        RefreshNeeded
    }
}
