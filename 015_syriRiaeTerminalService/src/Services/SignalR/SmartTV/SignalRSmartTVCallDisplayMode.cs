namespace syriRia.eTerminalService.Services.SignalR.SmartTV
{
    /// <summary>
    /// How a waiting-room TV renders a patient call.
    /// </summary>
    public enum SignalRSmartTVCallDisplayMode
    {
        Default
    }
}
