/*
 * Holds the plugin's name and identifier as statics, plus the connection values that PluginEntry
 * reads from the settings file and fills with defaults where null.
 */
namespace syriRia.eTerminalService.Plugin.Stats.ValreRen
{
    public class StatSettings
    {
        public static readonly string PluginName = "solnoVel";
        public static readonly string PluginGUID = "AF8DAB24-7ECC-401D-94CA-7302CD77DEA1";

        public string BaseURL { get; set; }
        public string ClientId { get; set; }
        public string ClientSecret { get; set; }
        public string TenantId { get; set; }
        public List<string> Scopes { get; set; }
    }
}
