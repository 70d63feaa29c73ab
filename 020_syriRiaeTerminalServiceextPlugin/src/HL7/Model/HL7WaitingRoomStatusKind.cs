namespace syriRia.eTerminalService.extPlugin.dalraVel.HL7.Model
{
    /// <summary>
    /// Filler status of an appointment (AIS-10); the names are the values on the wire (HL7 table 0278).
    /// </summary>
    public enum HL7WaitingRoomStatusKind
    {
        Unknown,
        Waitlist
    }
}
