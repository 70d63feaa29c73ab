using syriRia.eTerminalService.Core.Model.News;

namespace syriRia.eTerminalService.Services.NewsProvider
{
    /// <summary>
    /// The news rotation of all environments; implemented by <see cref="NewsManager"/>.
    /// </summary>
    public interface INewsManager
    {
        IEnumerable<eTNewsEntry> GetNextEnvironmentNewsEntrys(IEnumerable<string> blockGetNextEnvIDEntrys);
    }
}
