namespace syriRia.eTerminalService.RestAPI.Model
{
    /// <summary>
    /// The patient's sex as the web clients send and receive it.
    /// </summary>
    public enum RestSex
    {
        unknown,
        Male,
        Female,
        Diverse
    }
}
