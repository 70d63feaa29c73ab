namespace syriRia.eTerminalService.Plugin.Stats
{
    public enum SatisfactionEnum
    {
        /// <summary>
        /// Sentiment negativ
        /// </summary>
        Interrupted = 0,
        /// <summary>
        /// Bewertung überhaupt keine Satisfied
        /// </summary>
        Low,
        /// <summary>
        /// Bewertung halb reif
        /// </summary>
        Normal,
        /// <summary>
        /// Bewertung alles richtig cool
        /// </summary>
        High,
        /// <summary>
        /// Sentimet neutrak (?)
        /// </summary>
        NoUserFeedback,

        /// <summary>
        /// Set when the feedback page was switched off for the session.
        /// </summary>
        UserFeedbackDisabled,
        Satisfied,
        Neutral,
        Dissatisfied,
        /// <summary>
        /// Written for an interrupted session, which carries no feedback.
        /// </summary>
        Unknown = -1,

    }
}
