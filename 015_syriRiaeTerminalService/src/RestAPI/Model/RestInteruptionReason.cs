namespace syriRia.eTerminalService.RestAPI.Model
{
    /// <summary>
    /// Why a client closes a session.
    /// </summary>
    public enum RestInteruptionReason
    {
        Default,
        GeneralServerError,
        RequestTimeout,
        UserInputTimeout,
        CancelledByUser
    }
}
