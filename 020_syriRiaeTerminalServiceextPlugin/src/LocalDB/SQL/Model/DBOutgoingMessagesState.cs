namespace syriRia.eTerminalService.extPlugin.dalraVel.LocalDB.SQL.Model
{
    /// <summary>
    /// Processing state of an outgoing message; undefiend and Error are sent again by the retry timer.
    /// </summary>
    internal enum DBOutgoingMessagesState
    {
        undefiend = 0,
        WaitingForTransmit,
        Accepted,
        Rejected,
        Error,
        Success
    }
}
