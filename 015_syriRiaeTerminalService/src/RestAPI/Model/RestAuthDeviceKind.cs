namespace syriRia.eTerminalService.RestAPI.Model
{
    /// <summary>
    /// The kind of device that opens a device session (header <c>kind</c>).
    /// </summary>
    public enum RestAuthDeviceKind
    {
        eTerminalClient,
        AdminTool,
        SmartTV
    }
}
