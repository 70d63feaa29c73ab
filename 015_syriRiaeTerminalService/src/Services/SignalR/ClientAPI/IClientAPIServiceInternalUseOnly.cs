namespace syriRia.eTerminalService.Services.SignalR.ClientAPI
{
    /// <summary>
    /// The members of the terminal push channel that only its hub calls.
    /// </summary>
    public interface IClientAPIServiceInternalUseOnly : ISignalRServiceInternalUseOnly
    {
    }
}
