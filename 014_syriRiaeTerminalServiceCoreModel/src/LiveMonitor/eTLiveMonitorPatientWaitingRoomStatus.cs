namespace syriRia.eTerminalService.Core.Model.LiveMonitor
{
    public enum eTLiveMonitorPatientWaitingRoomStatus
    {
        unknown = 0,
        Waiting = 1,
        CalledBySmartTV = 2,
        CalledBySMS = 3,

        // Other names of the values above: called on the TV, or by a push message to the patient.
        calledInternal = CalledBySmartTV,
        calledExternal = CalledBySMS
    }
}
