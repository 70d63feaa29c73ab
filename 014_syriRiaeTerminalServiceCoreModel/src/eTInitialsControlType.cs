namespace syriRia.eTerminalService.Core.Model
{
    public enum eTInitialsControlType
    {
        None = 0,
        SingleTextBox,
        MultiTextBox,

        // Other names of the values above, and the birth-date-only login.
        SingleValueAsOne = SingleTextBox,
        MultiValueBoxes = MultiTextBox,
        BirthOnly
    }
}
