namespace syriRia.eTerminalService.Core.Model
{
    public enum eTFeedbackMessageOption
    {
        undefined = 0,
        VeryGood = 1,
        Successful = VeryGood,
        Okay = 2,
        MidRange = Okay,
        Bad = 3,
        NoUserFeedback = 4,
        NoFeedback = NoUserFeedback,
        Disabled = UserFeedbackDisabled,
        UserFeedbackDisabled = 5,

        None = undefined
    }
}
