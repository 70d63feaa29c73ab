using syriRia.eTerminalService.Core.Model;

namespace syriRia.eTerminalService.Services.UpdateSrv
{
    /// <summary>
    /// The self-update of the service; implemented by <see cref="UpdateManagerService"/>.
    /// </summary>
    public interface IUpdateManagerService
    {
        void Init();
        Task<eTUpdateInfo> CheckForUpdatesAsync(bool startMandatoryUpdateAutomatically = false);
        Task ExecuteUpdateAsync();
    }
}
