namespace syriRia.eTerminalService.RestAPI.Model.AdminToolModels
{
    /// <summary>
    /// The unit of a time value in the admin tool's settings pages.
    /// </summary>
    public enum mdTimeSpanKind
    {
        undefinend,
        Second,
        Minute,
        Hour,
        FixedDate
    }
}
