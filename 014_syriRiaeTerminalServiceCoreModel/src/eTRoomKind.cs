namespace syriRia.eTerminalService.Core.Model
{
    public enum eTRoomKind
    {
        Undefined = 0,
        SurgeryRoom,
        WaitingRoom,
        AdhocRoom,

        // Other names of the values above.
        surgery = SurgeryRoom,
        TreatmentRoom = SurgeryRoom
    }
}
