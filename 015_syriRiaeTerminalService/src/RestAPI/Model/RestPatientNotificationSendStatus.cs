namespace syriRia.eTerminalService.RestAPI.Model
{
    /// <summary>
    /// The send state of one login notification; same order as <c>eTPatientNotificationSendStatus</c>, which is cast to it.
    /// </summary>
    public enum RestPatientNotificationSendStatus
    {
        unknown,
        Error_MissingInformation,
        Successful,
        Error
    }
}
