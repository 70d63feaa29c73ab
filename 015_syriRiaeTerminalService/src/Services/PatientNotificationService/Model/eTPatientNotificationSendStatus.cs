namespace syriRia.eTerminalService.Services.PatientNotificationService.Model
{
    /// <summary>
    /// The send state of one login notification.
    /// </summary>
    public enum eTPatientNotificationSendStatus
    {
        unknown,
        Error_MissingInformation,
        Successful,
        Error
    }
}
