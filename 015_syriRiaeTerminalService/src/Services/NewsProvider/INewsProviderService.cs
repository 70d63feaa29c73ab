using syriRia.eTerminalService.Core.Model.News;

namespace syriRia.eTerminalService.Services.NewsProvider
{
    /// <summary>
    /// A source of news entries for the waiting-room TV; see <see cref="NewsProviderBase{T}"/>.
    /// </summary>
    public interface INewsProviderService
    {
        eTPraxisNewsResponse GetCurrentNewsEntry(string environmentID);
        eTPraxisNewsResponse GetNextNewsEntry(string environmentID);
    }
}
