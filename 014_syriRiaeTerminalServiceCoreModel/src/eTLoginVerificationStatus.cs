namespace syriRia.eTerminalService.Core.Model
{
    public enum eTLoginVerificationStatus
    {
        None = 0,
        Valid,
        Error_ToLate,
        Error_ToEarly,
        Error_AppointmentOutOfQuartal,

        // Other names of the values above.
        OK = Valid,
        InTimeframe = Valid,
        NotInTimeframe = Error_ToEarly,
        TOO_EARLY = Error_ToEarly,
        TooLate = Error_ToLate,
        TOO_LATE = Error_ToLate,
        PatientCardExpired = Error_AppointmentOutOfQuartal,
        PATIENT_CARD_TOO_OLD = Error_AppointmentOutOfQuartal
    }
}
