namespace syriRia.eTerminalService.Core.Model.Device.DataTypes
{
    public enum eTDeviceExportDataStringFontSize
    {
        /// <summary>
        /// No explicit values; Tiny is 0 and is the default for an unset Size.
        /// </summary>
        Tiny,
        Normal,
        Middle,
        Large,

        // Other names of the values above, used by the check-in slip.
        ExtraSmall = Tiny,
        Small = Normal,
        Medium = Middle
    }
}
