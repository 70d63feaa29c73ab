namespace syriRia.eTerminalService.Core.Model.LiveMonitor
{
    public enum eTLiveMonitorWaitingRoomCallType
    {
        ServerDefault = 0,
        SMS = 1,
        SmartTV = 2,

        // A call that comes in through the public API.
        WaitingRooomExtern = 3
    }
}
