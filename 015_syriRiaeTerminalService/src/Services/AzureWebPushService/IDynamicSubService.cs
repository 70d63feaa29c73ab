namespace syriRia.eTerminalService.Services.AzureWebPushService
{
    /// <summary>
    /// A service that <see cref="IDynamicService"/> runs until it is cancelled.
    /// </summary>
    public interface IDynamicSubService
    {
        Task ExecuteAsync(CancellationToken cancellationToken);
    }
}
