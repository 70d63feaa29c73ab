/*
 * Acts as the plugin entry point: it loads the settings file, fills gaps with built-in defaults
 * and creates the portal connector, then forwards completed and interrupted log entries to it.
 * OnReadOrCreateSettings must run before SendStats, because it creates the connector that both
 * send methods use. Sending is fire-and-forget, and failures are only logged.
 */
using Newtonsoft.Json;
using System.IO.Compression;

namespace syriRia.eTerminalService.Plugin.Stats.ValreRen
{
    public class PluginEntry : PluginStatsBaseEntry<StatSettings>
    {
        public static readonly Guid PluginIdent = Guid.Parse(StatSettings.PluginGUID);
        public override Guid PluginID => PluginIdent;
        public override string PluginName => StatSettings.PluginName;

        /// <summary>
        /// These defaults apply only where the settings file leaves a value null; an empty string
        /// in the file is kept as is.
        /// </summary>
        public readonly string _BaseURL = "https://portal.example/OrderManagement";
        public readonly string _ClientId = "<client-id>";
        public readonly string _ClientSecret = "<client-secret>";
        public readonly string _TenantId = "<tenant-id>";
        public readonly List<string> _Scopes = new List<string> { "https://portal.example/<api-app-id>/.default" };
        public readonly string _MedicalPracticeIdPlaceholder = "enter your id here";

        private StatSettings _Settings;
        private PartnerPortalStatsConnector _Client;

        /// <summary>
        /// Set only in OnReadOrCreateSettings and never cleared, so readiness depends on
        /// HasMedicalPracticeId at load time.
        /// </summary>
        private bool mIsReady;
        public override bool IsReady => mIsReady;

        public override StatSettings OnReadOrCreateSettings(string settingsPath)
        {
            // Writes a default file whose connection values are null; they are then filled from
            // the defaults above. If the file still does not exist afterwards, nothing is loaded
            // and the current _Settings is returned.
            if (!File.Exists(settingsPath)) Utility.Write(settingsPath, new StatSettings());
            if (File.Exists(settingsPath))
            {
                _Settings = Utility.Read<StatSettings>(settingsPath);

                _Settings.BaseURL = _Settings.BaseURL ?? _BaseURL;
                _Settings.ClientId = _Settings.ClientId ?? _ClientId;
                _Settings.ClientSecret = _Settings.ClientSecret ?? _ClientSecret;
                _Settings.TenantId = _Settings.TenantId ?? _TenantId;
                _Settings.Scopes = _Settings.Scopes ?? _Scopes;

                _Client = new PartnerPortalStatsConnector(Logger, _Settings);

                if (HasMedicalPracticeId) mIsReady = true;
                else Logger?.LogError("Stats disabled no valid MedicalPracticeId found");
            }
            return _Settings;
        }

        /// <summary>
        /// The catch only sees synchronous failures, such as _Client still being null when settings
        /// were never loaded; errors inside the async send fault the task instead.
        /// </summary>
        public override void SendStats(ETerminalLogEntry entry,
            eTerminalService.Core.Model.eTSessionReference lastKnownRef,
            string lastFunctionCall,
            Dictionary<string, eTerminalService.Core.Model.eTSessionReference> lastReferences)
        {
            try
            {
                // The task is not awaited, so failures from the token request or the post are
                // logged by its continuation, not by this catch block.
                _Client.SendStatsEntry(entry).ContinueWith(t => Logger.LogError(t.Exception, "Send LogEntry failed: " + this.GetNativeContent(entry)), TaskContinuationOptions.OnlyOnFaulted);
            }
            catch (Exception x)
            {
                Logger.LogError(x, "Send LogEntry failed: " + this.GetNativeContent(entry));
            }
        }

        public override void SendStats(ETerminalInterruptedLogEntry entry,
            eTerminalService.Core.Model.eTSessionReference lastKnownRef,
            string lastFunctionCall,
            Dictionary<string, eTerminalService.Core.Model.eTSessionReference> lastReferences)
        {
            try
            {
                // OnlyOnFaulted keeps the continuation from running on success; t.Exception is the
                // AggregateException wrapping the send failure.
                _Client.SendInterruptedStatsEntry(entry).ContinueWith(t => Logger.LogError(t.Exception, "Send InterruptedLogEntry failed: " + this.GetNativeContent(entry)), TaskContinuationOptions.OnlyOnFaulted);
            }
            catch (Exception x)
            {
                Logger.LogError(x, "Send InterruptedLogEntry failed: " + this.GetNativeContent(entry));
            }
        }
    }
}
