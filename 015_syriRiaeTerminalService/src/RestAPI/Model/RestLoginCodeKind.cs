namespace syriRia.eTerminalService.RestAPI.Model
{
    /// <summary>
    /// How a patient logs in: initials and birth date, a plugin code or a QR code.
    /// </summary>
    public enum RestLoginCodeKind
    {
        undefiend,
        InitialsAndBirth,
        Plugin,
        QRCode
    }
}
