using syriRia.eTerminalService.Core.Model;
using syriRia.eTerminalService.Services.PatientNotificationService.Model;

namespace syriRia.eTerminalService.Services.PatientNotificationService
{
    /// <summary>
    /// Sends the login notifications of the public API; implemented by <see cref="PatientNotificationService"/>.
    /// </summary>
    public interface IPatientNotificationService
    {
        eTPatientNotificationResult ProcessEntrys(IEnumerable<eTWaitingRoomPatientEntry> patientLoginNotifications);
    }
}
