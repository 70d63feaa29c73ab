namespace syriRia.eTerminalService.Configlayer.SQL
{
    /// <summary>
    /// A live-monitor row that can be filtered by environment and day.
    /// </summary>
    public interface ILivemonitorFilterHelper
    {
        DateTime CreationDate { get; }
        string EnvironmentID { get; }
        string ItemKey { get; }
    }
}
