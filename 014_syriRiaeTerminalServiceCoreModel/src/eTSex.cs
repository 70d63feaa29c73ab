namespace syriRia.eTerminalService.Core.Model
{
    public enum eTSex
    {
        unknown = 0,
        Male,
        Female,
        Diverse,
        Indefinite,

        // Other names of the values above.
        Men = Male,
        Women = Female,
        Divers = Diverse,
        Other = Indefinite,
        Unknown = unknown,
        Undefined = unknown,
        undefined = unknown
    }
}
