namespace syriRia.eTerminalService.Core.Model
{
    public enum eTDeviceClientType
    {
        undefiend = 0,
        All = 1,
        SmartTV = 2,
        AdminTool = 3,
        eTerminalClient = 4,

        // Other names of the values above. NotDefined asks for clients of every type; the card-reader
        // messages go to the terminal clients.
        undefined = undefiend,
        NotSet = undefiend,
        NotDefined = All,
        eTerminal = eTerminalClient,
        MessageStationClientUI = eTerminalClient
    }
}
