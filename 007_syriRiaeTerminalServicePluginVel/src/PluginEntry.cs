/*
 * Plugin that records stats entries through CSVConnector. OnReadOrCreateSettings must run before
 * either SendStats overload, because it creates the connector the sends use. It writes default
 * settings if none exist, reads them back, and points the connector at a StatLogs folder beside
 * the settings file. Both SendStats overloads hand the entry to the connector and log any
 * exception along with the entry's content. The session-reference arguments are not used.
 */
using syriRia.eTerminalService.Core.Model;
using syriRia.eTerminalService.ExternalAPI;
using System;
using System.Collections.Generic;
using System.IO;

namespace syriRia.eTerminalService.Plugin.Stats.VelteLio
{
    public class PluginEntry : PluginStatsBaseEntry<StatSettings>
    {
        public static readonly Guid PluginIdent = System.Guid.Parse(StatSettings.PluginGUID);
        public readonly string _OutputFolderName = "StatLogs";

        public readonly bool _SplitCSV = true;
        public readonly TimeSpan _SplitAfter = TimeSpan.FromHours(23);

        private StatSettings? _Settings;
        private CSVConnector? _Client;
        private bool mIsReady;
        public override Guid PluginID => PluginIdent;
        public override string PluginName => StatSettings.PluginName;
        public override bool IsReady => mIsReady;

        public override StatSettings OnReadOrCreateSettings(string settingsPath)
        {
            if (!File.Exists(settingsPath))
            {
                // On first run, defaults are written with SplitCSV true, giving daily files, so
                // there is a file to read back below.
                Utility.Write<StatSettings>(settingsPath, new StatSettings() { SplitCSV = _SplitCSV });
            }
            // This is checked again because the write may not have produced a file. In that case
            // the connector is not created and IsReady stays false.
            if (File.Exists(settingsPath))
            {
                _Settings = Utility.Read<StatSettings>(settingsPath);
                // If GetDirectoryName yields null, the folder becomes just StatLogs.
                // GetRootDirectory then resolves that against the current directory.
                _Client = new CSVConnector(this.Logger, Path.Combine(Path.GetDirectoryName(settingsPath) ?? string.Empty, _OutputFolderName), _Settings.SplitCSV);
                mIsReady = true;
            }
            return _Settings;
        }

        public override void SendStats(ETerminalLogEntry entry, eTSessionReference? lastKnownRef, string? lastFunctionCall, Dictionary<string, eTSessionReference> lastReferences)
        {
            // Any failure in resolving the path, creating the folder or writing the row is logged,
            // not rethrown.
            try
            {
                _Client.SendStatsEntry(entry);
            }
            catch (Exception expt)
            {
                this.Logger.LogError(expt, $"Send LogEntry failed: {GetNativeContent(entry)}");
            }
        }

        public override void SendStats(ETerminalInterruptedLogEntry entry, eTSessionReference? lastKnownRef, string? lastFunctionCall, Dictionary<string, eTSessionReference> lastReferences)
        {
            try
            {
                _Client.SendInterruptedStatsEntry(entry);
            }
            catch (Exception expt)
            {
                this.Logger.LogError(expt, $"Send InterruptedLogEntry failed: {GetNativeContent(entry)}");
            }
        }
    }
}
