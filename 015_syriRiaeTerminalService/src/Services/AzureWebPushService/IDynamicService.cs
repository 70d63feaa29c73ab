namespace syriRia.eTerminalService.Services.AzureWebPushService
{
    /// <summary>
    /// Runs sub-services added at run time; implemented by <see cref="DynamicServiceManager"/>.
    /// </summary>
    public interface IDynamicService
    {
        Task AddAsync(IDynamicSubService service, string key);
    }
}
