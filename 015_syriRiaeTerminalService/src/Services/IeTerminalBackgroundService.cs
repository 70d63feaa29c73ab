namespace syriRia.eTerminalService.Services
{
    /// <summary>
    /// A service that runs in the background; <see cref="AppContextService"/> calls <see cref="InitAsync"/> once at start.
    /// </summary>
    public interface IeTerminalBackgroundService
    {
        Task InitAsync();
    }
}
