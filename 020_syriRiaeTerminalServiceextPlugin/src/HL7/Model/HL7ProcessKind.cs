namespace syriRia.eTerminalService.extPlugin.dalraVel.HL7.Model
{
    /// <summary>
    /// What an incoming message asks the local cache to do, taken from its trigger event.
    /// </summary>
    public enum HL7ProcessKind
    {
        Unknown,
        CreateOrUpdate,
        Delete
    }
}
