namespace syriRia.eTerminalService.Services.SignalR.SmartTV
{
    /// <summary>
    /// The client interface of <see cref="SmartTVSignalRHub"/>: what the server sends to a waiting-room TV.
    /// </summary>
    public interface ISmartTVSignalRHub
    {
        Task OnDataResponse(SmartTVSignalRDataset dataset);
    }
}
