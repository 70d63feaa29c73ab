namespace syriRia.eTerminalService.Core.Model
{
    public enum eTAPIScope
    {
        unknown = -1,
        Full = 1,
        InternalOnly = 2,

        // Other names of the values above: REST tokens are External, internal tokens that carry an environment System.
        External = Full,
        System = InternalOnly,
        SmartTV = 3
    }
}
