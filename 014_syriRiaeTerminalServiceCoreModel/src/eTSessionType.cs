namespace syriRia.eTerminalService.Core.Model
{
    public enum eTSessionType
    {
        unknown = -1,
        /// <summary>
        /// System is -99, below unknown, so ordering by value puts it first.
        /// </summary>
        System = -99,
        Device = 0,
        Patient = 1,
        /// <summary>
        /// The stats plugins' name for the patient session they track.
        /// </summary>
        Normal = Patient,
        /// <summary>
        /// No member has value 2.
        /// </summary>
        PublicAPI = 3,

        // Other names of the values above, as the service's callers name them.
        Undefined = unknown,
        undefined = unknown,
        API = PublicAPI,
        SingleDeviceMultipleAccess = PublicAPI,
        RegisteredDevice = Device,
        Adminstration = Device,
        ETerminal = Device,
        ProcessProposal = Device,
        DeviceClient = Device,
        Login = Device,
        Practice = Device,
        // A patient session opened by the server for a card read at the terminal.
        SignalRClient = Patient
    }
}
