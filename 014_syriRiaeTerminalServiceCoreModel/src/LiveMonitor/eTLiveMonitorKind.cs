namespace syriRia.eTerminalService.Core.Model.LiveMonitor
{
    public enum eTLiveMonitorKind
    {
        unknown = 0,
        WaitingRoomList = 1,
        WaitingRoomList_Filter_PatientCardMissing = 2,
        PatientMessagesList = 3,

        // Other names of the values above, and the two lists the admin tool doesn't ask for yet.
        WaitingRoomStatus = WaitingRoomList,
        WaitingBrowserApp = WaitingRoomList,
        WaitingRoomStatus_NeedsCard = WaitingRoomList_Filter_PatientCardMissing,
        UserMessage = PatientMessagesList,
        UserMessages = PatientMessagesList,
        FullAppointmentList = 4,
        WaitingRoomCallsOnly = 5
    }
}
