using Microsoft.AspNetCore.SignalR;

namespace syriRia.eTerminalService.Services.SignalR
{
    /// <summary>
    /// The client-group bookkeeping of <see cref="SignalRClientManagerBase"/> that the hubs call.
    /// </summary>
    public interface ISignalRServiceInternalUseOnly
    {
        Task AddOrUpdateClientAsync(IGroupManager manager, string groupKey, string clientID);
        bool ClientExists(string clientID, out string envIDWithRoomToken);
        Task RemoveClientAsync(IGroupManager manager, string clientID, Exception disconnectException);
    }
}
