namespace syriRia.eTerminalService.Devices.Common.Model
{
    #region Enum

    /// <summary>
    /// Lowercase unknown is the default value, 0.
    /// </summary>
    public enum DeviceStatus
    {
        unknown,
        Removed,
        Reading,
        Ready,
        Error,

        // Other names of the values above, used by the managers and the device service: a reader that is
        // free, busy, holding data or failing. The barcode reader sends "scan started" as Success and the
        // scanned text as ExcpetionOccured.
        Available = Removed,
        Disconnected = Removed,
        Occupied = Reading,
        Success = Reading,
        InUse = Ready,
        ExcpetionOccured = Ready,
        Unavailable = Error
    }

    #endregion
}
