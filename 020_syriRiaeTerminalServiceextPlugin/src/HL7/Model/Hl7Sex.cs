namespace syriRia.eTerminalService.extPlugin.dalraVel.HL7.Model
{
    /// <summary>
    /// HL7 table 0001 (administrative sex); the names are the codes read from and written to PID-8.
    /// </summary>
    public enum Hl7Sex
    {
        U,
        F,
        M,
        O,
        A,
        N
    }
}
