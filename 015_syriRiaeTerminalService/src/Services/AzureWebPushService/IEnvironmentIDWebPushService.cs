using syriRia.eTerminalService.Core.Model;

namespace syriRia.eTerminalService.Services.AzureWebPushService
{
    /// <summary>
    /// The patient web push of one environment; implemented by <see cref="AzureWebPushService"/>.
    /// </summary>
    public interface IEnvironmentIDWebPushService
    {
        eTNotifyPatientPushResult GetStatus(eTPatient patient);
        eTNotifyPatientPushResult NotifyPatient(eTPatient patient, eTWaitingRoomPatientEntry waitingRoomEntry);
        eTNotifyPatientPushResult NotifyPatient(eTPatient patient, eTPatientPushNotification notification);
        string RegisterPatient(eTPatient patient, eTCheckinResult registerInfo);
    }
}
