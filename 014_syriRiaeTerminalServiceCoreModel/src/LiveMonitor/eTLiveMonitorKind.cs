namespace syriRia.eTerminalService.Core.Model.LiveMonitor
{
    public enum eTLiveMonitorKind
    {
        unknown = 0,
        WaitingRoomList = 1,
        WaitingRoomList_Filter_PatientCardMissing = 2,
        PatientMessagesList = 3,

        // The two lists the admin tool doesn't ask for yet.
        FullAppointmentList = 4,
        WaitingRoomCallsOnly = 5
    }
}
