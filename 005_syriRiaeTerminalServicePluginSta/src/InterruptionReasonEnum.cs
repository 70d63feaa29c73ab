namespace syriRia.eTerminalService.Plugin.Stats
{
    public enum InterruptionReasonEnum
    {
        /// <summary>
        /// Minus one, so the default value zero means GeneralServerError, not None.
        /// </summary>
        None = -1,
        GeneralServerError = 0,
        RequestTimeout,
        ExceptionFromPluginSite,
        UserInputTimeout,
        CancelledByUser,
        PatientDataConflict,
        NoPatientDataFound,
        UserSaidNo,
        UserSessionTimeout,
        UserMovedAway,
        /// <summary>
        /// Written for a finished session, which has no interruption; -1 is already None.
        /// </summary>
        Unknown = -2,
    }
}
