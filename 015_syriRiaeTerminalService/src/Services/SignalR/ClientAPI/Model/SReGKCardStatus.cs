namespace syriRia.eTerminalService.Services.SignalR.ClientAPI.Model
{
    /// <summary>
    /// Card or code state pushed to the terminal; only Ready opens a patient session.
    /// </summary>
    public enum SReGKCardStatus
    {
        Removed,
        Reading,
        Ready,
        Error,
        PVS_Error_LockClient,
        PVS_Ready_UnLockClient
    }
}
