namespace syriRia.eTerminalService.RestAPI.Model
{
    /// <summary>
    /// The kind of session a REST token belongs to (header <c>Kind</c>).
    /// </summary>
    public enum RestAuthTokenKind
    {
        PublicAPI,
        Device,
        Patient
    }
}
