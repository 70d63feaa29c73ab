namespace syriRia.eTerminalService.Core.Model
{
    public enum eTInteruptionReason
    {
        unknown = 0,
        // The stats plugins' names: no patient data found, and no interruption (the reason stays unknown).
        NoPatientDataFound = PatientNoDataFound,
        InterruptNone = unknown,
        Default,
        GeneralServerError,
        RequestTimeout,
        ExceptionFromPluginSite,
        UserInputTimeout,
        CancelledByUser,
        PatientDataConflict,
        PatientNoDataFound,

        // The service's names: no answer and a completed session have no interruption; a server error, a
        // user who is no longer present and a cancel by the user.
        undefined = unknown,
        NotAnswerd = unknown,
        Completed = unknown,
        Error = GeneralServerError,
        UserNotPresent = UserInputTimeout,
        IncorrectInput = CancelledByUser
    }

}
