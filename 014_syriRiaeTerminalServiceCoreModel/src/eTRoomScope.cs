namespace syriRia.eTerminalService.Core.Model
{
    public enum eTRoomScope
    {
        unknown = 0,
        All,
        All_Without_DEFAULTS,
        Default_WR,
        Default_SUR,
        Default_ADHOC,

        // Other names of the values above.
        FullExamRoomMappings = All,
        ExamRoomMappingsOnly = All_Without_DEFAULTS,
        OnlyCallFunctions = All_Without_DEFAULTS,
        WaitingRoomsOnly = Default_WR,
        Waiting = Default_WR,
        SurgeryRoomsOnly = Default_SUR,
        Surgery = Default_SUR,
        AdhocRoomsOnly = Default_ADHOC,
        AdHoc = Default_ADHOC,
        Adhoc = Default_ADHOC,
        Environment = Default_ADHOC
    }
}
