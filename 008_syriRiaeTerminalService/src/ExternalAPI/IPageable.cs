namespace syriRia.eTerminalService.ExternalAPI
{
    /// <summary>
    /// An entry of a paged list; ItemIndex is its position in the whole list.
    /// </summary>
    public interface IPageable
    {
        long ItemIndex { get; set; }
    }
}
