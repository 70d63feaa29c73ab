namespace syriRia.eTerminalService.Services.SignalR.LiveMonitor
{
    /// <summary>
    /// The live monitor service; implemented by <see cref="LiveMonitorServiceImp"/>.
    /// </summary>
    public interface ILiveMonitorService : ILiveMonitorServiceInternalUseOnly
    {
        void FireStatusChanged();
    }
}
