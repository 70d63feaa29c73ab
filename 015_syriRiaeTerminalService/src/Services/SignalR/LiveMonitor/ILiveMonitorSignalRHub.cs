namespace syriRia.eTerminalService.Services.SignalR.LiveMonitor
{
    /// <summary>
    /// The client interface of <see cref="LiveMonitorSignalRHub"/>: what the server sends to a live monitor.
    /// </summary>
    public interface ILiveMonitorSignalRHub
    {
        Task OnDataResponseAsync(LiveMonitorDataset dataset);
    }
}
