using syriRia.eTerminalService.Core.Model;
using syriRia.eTerminalService.Services.ClientSrv;
using syriRia.eTerminalService.Services.SignalR.ClientAPI.Model;

namespace syriRia.eTerminalService.Services.SignalR.ClientAPI
{
    /// <summary>
    /// The terminal push channel; implemented by <see cref="ClientAPIServiceImp"/>.
    /// </summary>
    public interface IClientAPIService
    {
        IClientManagerService GetManager();
        Task SendPatientSessionChangedNotification(eTClient client, SRSessionChangedResponseBase notification);
    }
}
