/*
 * Persisted plugin settings; SplitCSV chooses daily CSV files over one stats.csv. PluginEntry uses
 * the static name and GUID as its identity.
 */
using syriRia.eTerminalService.Core.Model;
using syriRia.eTerminalService.ExternalAPI;

namespace syriRia.eTerminalService.Plugin.Stats.VelteLio
{
    public class StatSettings
    {
        public static readonly string PluginName = "galveZo";
        public static readonly string PluginGUID = "8C320007-7FE1-4D32-8E10-7016C1FC0C54";

        public bool SplitCSV { get; set; }

    }
}
