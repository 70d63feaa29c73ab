/*
 * Manages plugin-based data layers for a terminal service. Plugin types are registered by
 * interface kind and GUID, and settings then choose one external layer (a PVS plugin plus a term
 * plugin) and any number of internal layers for each environment. Public request methods turn the
 * caller's token into a session reference and environment ID. They query the external layer,
 * convert its results to internal models using room translations, and pass the same call on to
 * every internal layer registered for that environment. AddLayerImplementation has to run before
 * TryApplySettings, and request methods that use the external layer need a successful load first.
 */
using syriRia.eTerminalService.Configlayer;
using syriRia.eTerminalService.Core.Model.Device;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;

namespace syriRia.eTerminalService.Datalayer
{
    /// <summary>
    /// Holds mutable plugin state that a settings reload replaces; the request methods read
    /// whatever layer is current when they run.
    /// </summary>
    public class DataLayerManagerService : Datalayer.IDataLayerService
    {
        /// <summary>
        /// Kept so the SmartTV service can be resolved at the time of each check-in rather than at
        /// construction.
        /// </summary>
        private readonly System.IServiceProvider _ServiceProvider;

        private readonly Microsoft.ApplicationInsights.TelemetryClient _telemetryClient;
        private readonly Microsoft.Extensions.Logging.ILogger<DataLayerManagerService> _Logger;
        private readonly Configlayer.IDepartmentsConfigDataLayer _Config;
        private readonly Services.AppInsight.IMDTelemetryExtender _telemetryExtender;
        /// <summary>
        /// Resolved with GetService rather than injected, so it is null when no SessionManager is
        /// registered in the container; every session-based method goes through it.
        /// </summary>
        private readonly SessionManager _SessionManager;
        private readonly Configlayer.SQL.IStateDBServiceAdhoc _StateDBService;
        private readonly Configlayer.SQL.IStateDBServiceTranslations _StateDBTranslations;
        private readonly Configlayer.SQL.IStateDBServiceLiveMonitor _StateLiveMonitor;
        private readonly Services.DeviceService.IDeviceService _ExtDeviceService;

        /// <summary>
        /// The external layer currently in use; null before the first successful load and while
        /// TryApplyModule is reloading. Request methods call its members directly, so they require
        /// a loaded module.
        /// </summary>
        private External.DataLayerExt _DataLayerExternal;
        /// <summary>
        /// Maps an environment ID to the internal layers that reached IsReady for it. Entries are
        /// added, and cleared on reload, while holding mSync.
        /// </summary>
        private Dictionary<string, List<InternalAPI.DataLayerInt>> _DataLayersInternal;
        /// <summary>
        /// Set by Init and handed to the external layer's TryInit, so Init has to be called before
        /// settings are applied.
        /// </summary>
        private string _SettingsRootDir;

        /// <summary>
        /// Static, so one lock object is shared by every instance of this class.
        /// </summary>
        private static object mSync = new object();
        /// <summary>
        /// Registration map from an interface kind to a list of (plugin GUID, implementation type)
        /// pairs. It stays null until the first AddLayerImplementation call, which TryApplySettings
        /// checks before loading anything.
        /// </summary>
        private Dictionary<Type, List<KeyValuePair<Guid, Type>>> mDataLayers;
        /// <summary>
        /// Only stores dependencies; no plugin is loaded and IsReady stays false until
        /// TryApplySettings succeeds.
        /// </summary>
        public DataLayerManagerService(Microsoft.Extensions.Logging.ILogger<DataLayerManagerService> logger, 
            Microsoft.ApplicationInsights.TelemetryClient telemetryClient, Services.AppInsight.IMDTelemetryExtender telemetryExtender,
            System.IServiceProvider serviceProvider,
            Configlayer.IDepartmentsConfigDataLayer config,
            Configlayer.SQL.IStateDBServiceAdhoc stateDBService,
            Configlayer.SQL.IStateDBServiceTranslations translationDBService,
            Configlayer.SQL.IStateDBServiceLiveMonitor liveMon,
            Services.DeviceService.IDeviceService deviceService)
        {
            _ServiceProvider = serviceProvider;
            _Logger = logger;
            _telemetryClient = telemetryClient;
            _telemetryExtender = telemetryExtender;

            _DataLayersInternal = new Dictionary<string, List<InternalAPI.DataLayerInt>>();
            _Config = config;
            _StateDBService = stateDBService;
            _StateDBTranslations = translationDBService;
            _StateLiveMonitor = liveMon;
            _ExtDeviceService = deviceService;
            _SessionManager = serviceProvider.GetService<SessionManager>();
        }

        /// <summary>
        /// True only after an external module has been created, initialised and published by
        /// TryApplyModule, which sets it to false again at the start of every load.
        /// </summary>
        public bool IsReady { get; set; }
        /// <summary>
        /// Only stores the settings root; it takes effect on the next external module load.
        /// </summary>
        public void Init(string settingsRootFolder)
        {
            _SettingsRootDir = settingsRootFolder;
        }
        /// <summary>
        /// Registers an implementation type under an interface kind and a plugin GUID. The first
        /// registration of a (kind, GUID) pair wins: registering GUID G for the PVS kind with type
        /// A and then type B keeps A, and the second call only logs. The same GUID may appear under
        /// different kinds, which lets one type serve as both PVS and term layer.
        /// </summary>
        public void AddLayerImplementation(System.Type kind, System.Guid pluginID, System.Type implementation)
        {
            _Logger.LogInformation($"AddLayerImplementation: KIND:{kind.FullName} GUID:{pluginID}");
            // Created lazily, so registration can begin before any settings exist.
            if (mDataLayers == null) mDataLayers = new Dictionary<Type, List<KeyValuePair<Guid, Type>>>();
            if (!mDataLayers.ContainsKey(kind))
            {
                mDataLayers.Add(kind, new List<KeyValuePair<Guid, Type>>());
            }

            bool alreadyContains = mDataLayers[kind].Any(x => x.Key == pluginID);
            if (!alreadyContains)
            {
                mDataLayers[kind].Add(new KeyValuePair<Guid, Type>(pluginID, implementation));
            }
        }
        /// <summary>
        /// Applies settings in this order: the external module, then clearing the internal lists
        /// for environments named in the settings, then loading each internal module, then updating
        /// the stats-plugin flag for each environment, and finally sending API options to the
        /// external layer. InitExternalAPI still runs when no modules are registered; without a
        /// ready external layer it only builds the URLs.
        /// </summary>
        public void TryApplySettings(Core.Model.eTSettings settings)
        {
            if(mDataLayers == null || mDataLayers.Count == 0) 
            {
                _Logger.LogError("No Modules loaded!");
            }
            else
            {
                // A null ExtModule leaves the external layer cleared and IsReady false, because
                // TryApplyModule resets both before it checks the module.
                TryApplyModule(settings.ExtModule);
                // Clearing before loading keeps a reload from appending a second copy of each
                // layer. Environments not named in the new settings keep their existing layers.
                ResetInternalModulesIf(settings);

                if (settings.IntModules != null)
                {
                    foreach (var die in settings.IntModules)
                    {
                        TryApplyModule(die);
                    }
                    lock (mSync)
                    {
                        // Covers every environment in the dictionary, including ones that kept
                        // their layers from earlier settings or whose list was just cleared and
                        // not refilled (those get false).
                        foreach (var item in _DataLayersInternal)
                        {
                            // An environment counts as having extra settings only when at least
                            // one ready internal layer is of plugin type Stats.
                            var settingsAvail = item.Value.Where(x => x.PluginType == ExternalAPI.PluginTypeEnum.Stats && x.IsReady)
                                .FirstOrDefault() != null;
                            _Config.SetEnvStatsPluginState(item.Key, settingsAvail);
                        }
                    }
                }
            }
            //Init External API
            InitExternalAPI();
        }

        /// <summary>
        /// Builds a map from option name to absolute URL by joining the service listen URL with the
        /// public API path for each of four endpoints. It wraps the map with the department-mode
        /// flag and sends it only to a ready external layer. Any exception is logged and not
        /// rethrown, so settings application always completes.
        /// </summary>
        private void InitExternalAPI()
        {
            try
            {
                Dictionary<string, string> mSErverApiUrls = new Dictionary<string, string>();
                var baseUrl = _Config.GetServiceListenURL();
                // TrimEnd removes every trailing slash, so a base of "base//" becomes "base"
                // before the path is appended.
                if (baseUrl.EndsWith("/")) baseUrl = baseUrl.TrimEnd('/');
                mSErverApiUrls["SmartTVOptions"] = baseUrl + RestAPI.Controllers.ExternalAPIController.GetPublicAPIUrl("waitingroom");
                mSErverApiUrls["PushLoginNotificationOptions"] = baseUrl + RestAPI.Controllers.ExternalAPIController.GetPublicAPIUrl("loginnotification");
                mSErverApiUrls["DeviceEventNotificationOptions"] = baseUrl + RestAPI.Controllers.ExternalAPIController.GetPublicAPIUrl("deviceStatusNotification");
                mSErverApiUrls["PatientWebPushNotificationOptions"] = baseUrl + RestAPI.Controllers.ExternalAPIController.GetPublicAPIUrl("patientWebPushNotification");
                var extOptions = Core.Model.PublicAPI.eTExternalAPIOptions.Create(mSErverApiUrls, _Config.IsDepartmentModeEnabled);
                if (_DataLayerExternal != null && _DataLayerExternal.IsReady)
                {
                    _DataLayerExternal.SendOptions(Converter.ToExtModel(extOptions));
                }
            }
            catch (System.Exception ex)
            {
                _Logger.LogError(ex, "InitExternalAPI failed");
            }
        }
        /// <summary>
        /// Empties the internal-layer lists of every environment named in the new internal modules.
        /// Distinct means modules for environments A, A and B clear A and B once each. The key
        /// stays in the dictionary with an empty list, so later loads append to the same list
        /// object.
        /// </summary>
        private void ResetInternalModulesIf(Core.Model.eTSettings settings)
        {
            if (_DataLayersInternal != null && settings.IntModules != null)
            {
                lock (mSync)
                {
                    List<string> envsToClear = settings.IntModules.Select(x => x.EnvironmentID).Distinct().ToList();
                    foreach (var d in envsToClear)
                    {
                        if(_DataLayersInternal.ContainsKey(d))
                            _DataLayersInternal[d]?.Clear();
                    } 
                }
            }
        }

        /// <summary>
        /// Tears down the current external layer before building the new one. If anything fails
        /// part-way, the service is left not ready, with null datalayers on config and
        /// translations, rather than keeping the old layer. A reload that selects the same plugin
        /// types again keeps their layer, which is initialised again.
        /// </summary>
        private void TryApplyModule(Core.Model.eTExtModule module)
        {
            try
            {
                // The reset happens before anything is looked up, so any early exit below (null
                // module, missing plugin, exception) leaves the service unloaded.
                this.IsReady = false;
                // The previous layer is kept only so it can be reused below when the same plugin
                // types are chosen again.
                var lastDataLayerExternal = _DataLayerExternal;
                _DataLayerExternal = null;
                _StateDBTranslations.SetDatalayer(null);
                _Config.SetDatalayer(null);

                if (module != null)
                {
                    var sb = new List<string> { "Try load extModule:", $"PVSPlugin: {module.PVSKey}", $"TerminPlugin: {module.TermKey}" };
                    _Logger.LogInformation(string.Join(Environment.NewLine, sb));
                    // Indexing mDataLayers throws KeyNotFoundException when no plugin of that kind
                    // was ever registered; the catch below logs it as a failed load.
                    Type tPVSLayer = mDataLayers[typeof(ExternalAPI.PVS.IPVSDataLayer)].Where(x => x.Key == module.PVSKey).Select(x => x.Value).FirstOrDefault();
                    Type tTermLayer = mDataLayers[typeof(ExternalAPI.Term.ITermDataLayer)].Where(x => x.Key == module.TermKey).Select(x => x.Value).FirstOrDefault();
                    // If either plugin GUID is unknown, nothing is created and the service stays
                    // not ready.
                    if (tPVSLayer == null || tTermLayer == null)
                    {
                        _Logger.LogError("Plugin not found please install missing dlls.");
                    }
                    else
                    {
                        // Activator.CreateInstance needs a public parameterless constructor. New
                        // instances are created even when the previous layer is reused below; in
                        // that case they are used only for the plugin IDs logged after a
                        // successful init.
                        ExternalAPI.PVS.IPVSDataLayer pvsLayer = (ExternalAPI.PVS.IPVSDataLayer)System.Activator.CreateInstance(tPVSLayer);

                        ExternalAPI.Term.ITermDataLayer termLayer = null;
                        // When both GUIDs resolve to the same type, one instance fills both roles,
                        // so that type must implement both interfaces or the cast throws and is
                        // logged by the catch.
                        if (tPVSLayer == tTermLayer)   //If the PVS plugin also serves as a term plug-in
                        {
                            termLayer = (ExternalAPI.Term.ITermDataLayer)pvsLayer;
                        }
                        else
                        {
                            termLayer = (ExternalAPI.Term.ITermDataLayer)System.Activator.CreateInstance(tTermLayer);
                        }
                            
                        string globLoggerPath = Utility.GetSettingsRootDir();
                        // The same plugins again (a settings reload, e.g. when a plugin writes its settings file) keep
                        // their instances: a second Init of a ready plugin does nothing, and a new instance would start
                        // beside the old one (its listener port still taken).
                        var datalayerExternal = lastDataLayerExternal != null && lastDataLayerExternal.PVSPluginImpType == tPVSLayer && lastDataLayerExternal.TermPluginImpType == tTermLayer
                            ? lastDataLayerExternal
                            : External.DataLayerExt.Create(_Logger, _telemetryClient, globLoggerPath, _telemetryExtender.RegisterStaticTelemetryValue, pvsLayer, termLayer);
                        // Runs for a reused layer too; the existing comment above explains why a
                        // second init of a ready layer is harmless.
                        datalayerExternal.TryInit(_SettingsRootDir);
                        // Only a ready layer is published to config and translations; otherwise
                        // all three stay null and IsReady stays false.
                        if (datalayerExternal.IsReady)
                        {
                            _DataLayerExternal = datalayerExternal;
                            _StateDBTranslations.SetDatalayer(datalayerExternal);
                            _Config.SetDatalayer(datalayerExternal);
                            sb = new List<string> { $"PVSPlugin: {pvsLayer.PluginID}", $"TerminPlugin: {termLayer.PluginID}" };
                            _Logger.LogInformation(string.Join(Environment.NewLine, sb));

                            IsReady = true;
                        }
                    }
                }
            }
            catch (System.Exception ex)
            {
                _Logger.LogError(ex, "ExtModule load failed");
            }
        }
        /// <summary>
        /// Loads one internal module: finds its type by Key among the registered internal kinds,
        /// creates and wraps an instance, and initialises it with the environment's settings
        /// directory and module config. A ready layer is appended to its environment's list under
        /// the lock and recorded in telemetry. A layer that is not ready only logs a warning, and
        /// an unknown key or any exception logs an error, so a bad module never stops the others.
        /// </summary>
        private void TryApplyModule(Core.Model.eTIntModule module)
        {
            try
            {
                // Indexing throws KeyNotFoundException when no internal kind is registered; this
                // ends up in the catch with the same message as an unknown key.
                Type tInternalLayer = mDataLayers[typeof(InternalAPI.IDatalayerInt)].Where(x => x.Key == module.Key).Select(x => x.Value).FirstOrDefault();
                if (tInternalLayer != null)
                {
                    InternalAPI.IDatalayerInt intLayerInst = (InternalAPI.IDatalayerInt)System.Activator.CreateInstance(tInternalLayer);
                    var datalayer = InternalAPI.DataLayerInt.Create(_Logger, _telemetryClient, _telemetryExtender.RegisterStaticTelemetryValue, intLayerInst);
                    var cfg = _Config.GetInternalModuleConfig(module.EnvironmentID);
                    datalayer.TryInit(module.EnvironmentSettingsRootDir, cfg);
                    if (datalayer.IsReady)
                    {
                        lock (mSync)
                        {
                            // The first ready module for an environment creates its list; later
                            // modules for the same environment are appended in settings order.
                            if (!_DataLayersInternal.ContainsKey(module.EnvironmentID))
                            {
                                _DataLayersInternal.Add(module.EnvironmentID, new List<InternalAPI.DataLayerInt>());
                            }
                            _DataLayersInternal[module.EnvironmentID].Add(datalayer);
                            _Logger.LogInformation($"Internal Module loaded: ENVID: {module.EnvironmentID} -> {module.Key}");
                            // Runs after the add, so the telemetry snapshot already includes this
                            // new layer.
                            ExtendTelemetrieValues(module.EnvironmentID);
                        }
                    }
                    else
                    {
                        _Logger.LogWarning($"Internal Module not loaded: ENVID: {module.EnvironmentID} -> {module.Key} may additional config needed");
                    }
                }
                else
                {
                    _Logger.LogError($"Internal Module not found or compatible: ENVID: {module.EnvironmentID} -> {module.Key}");
                }
            }
            catch (System.Exception ex)
            {
                _Logger.LogError(ex, $"Internal Module not found or compatible: ENVID: {module.EnvironmentID} -> {module.Key}");
            }
        }
        /// <summary>
        /// The SessionManager reports failure through its out parameter; a null result with no
        /// error is turned into an eTSessionException. Because any error is thrown before the
        /// internal layers are called, they only hear about successful sessions, and the error
        /// argument they receive is always null.
        /// </summary>
        public Core.Model.eTSession CreateOrUpdateSession(Core.Model.eTJWTAuthToken token, Core.Model.eTSessionType expected)
        {
            Exception error = null;
            var result = _SessionManager.CreateOrUpdateSession(token, expected, out error);
            if (result == null && error == null)
            {
                error = new Core.Model.Exceptions.eTSessionException("unknown session issue try create new session");
            }
            if (error != null)
            {
                throw error;
            }
            var statsRef = _SessionManager.GetStatsReference(result);
            // Each internal layer of the session's environment receives the new session, the token
            // and the expected type.
            Utility.Execute(GetInternalDataLayersByEnvironment(statsRef).Select(x => x.CreateSession(statsRef, token, expected, result, error)));
            return result;
        }
        /// <summary>
        /// Unlike CreateOrUpdateSession, this notifies the internal layers before rethrowing the
        /// close error, so they also see failed closes along with the error and the feedback-page
        /// option.
        /// </summary>
        public bool CloseSession(Core.Model.eTAuthToken token, Core.Model.eTInteruptionReason reason, Core.Model.eTSessionType expected)
        {
            Exception error = null;
            // The interruption reason is attached as metadata to the stats reference handed to the
            // internal layers.
            var statsRef = _SessionManager.GetStatsReference(token, Core.Model.eTOptionalMetaData.Create(reason));
            var uiConfig = GetEnvUIConfig(token);
            var result = _SessionManager.CloseSession(token, expected, out error);
            var extResp = new Core.Model.eTCloseSessionExtResponse
            {
                CloseSessionDone = result,
                Option_ShowCustomerFeedbackPageEnabled = uiConfig.ShowCustomerFeedbackPage,
            };
            Utility.Execute(GetInternalDataLayersByEnvironment(statsRef).Select(x => x.CloseSession(statsRef, token, reason, expected, extResp, error)));
            if (error != null)
            {
                throw error;
            }
            return result;
        }
        /// <summary>
        /// Delegates to the SessionManager; with throwEx true an invalid session is reported by
        /// exception rather than by the return value.
        /// </summary>
        public bool ValidateSessionThrowExIfNot(Core.Model.eTAuthToken token, Core.Model.eTSessionType expected, bool throwEx = true)
        {
            return _SessionManager.IsValidSession(token, expected, throwEx);
        }

        /// <summary>
        /// Looks up the customer info of the environment that the token's session belongs to.
        /// </summary>
        public Core.Model.eTCustomerInfo GetCustomerInfo(Core.Model.eTAuthToken token)
        {
            var session = _SessionManager.GetStatsReference(token); //not needed or wanted metadata for this
            var envID = GetEnvID(session);
            return _Config.GetEnvCustomerInfo(envID);
        }
        /// <summary>
        /// Looks up by environment ID directly, without resolving a session.
        /// </summary>
        public Core.Model.eTCustomerInfo GetCustomerInfo(string environmentID)
        {
            return _Config.GetEnvCustomerInfo(environmentID);
        }

        /// <summary>
        /// Returns the full configuration of the caller's environment.
        /// </summary>
        public Core.Model.Settings.eTFullServerConfig GetFullConfig(Core.Model.eTAuthToken token)
        {
            var session = _SessionManager.GetStatsReference(token); //not needed or wanted metadata for this
            var envID = GetEnvID(session);
            var res = _Config.GetFullConfig(envID);
            return res;
        }
        /// <summary>
        /// Applies the configuration to the caller's environment only; the boolean comes from the
        /// config layer.
        /// </summary>
        public bool ApplyNewConfig(Core.Model.eTAuthToken token, Core.Model.Settings.eTFullServerConfig config)
        {
            var session = _SessionManager.GetStatsReference(token); //not needed or wanted metadata for this
            var envID = GetEnvID(session);
            var res = _Config.ApplyNewConfig(envID, config);
            return res;
        }
        /// <summary>
        /// Returns the environment's UI config with support lines added: a server header, the
        /// executing assembly version, term plugin name, version, type and subtype, one text block
        /// listing the internal plugins, and the listen URL. Any lines already in the config are
        /// appended after these server lines.
        /// </summary>
        public Core.Model.eTUIConfig GetEnvUIConfig(Core.Model.eTAuthToken token)
        {
            var session = _SessionManager.GetStatsReference(token); //not needed or wanted metadata for this
            var envID = GetEnvID(session);
            var serverlistenURL = _Config.GetServiceListenURL();
            var res = _Config.GetEnvUIConfig(envID);
            var pInfos = GetPluginMetaInfos(envID);
            var cfgvier = "-None-";
            
            // GetPluginMetaInfos always returns an object with a non-null plugin sequence, so with
            // no internal layers this block turns cfgvier into an empty string.
            if(pInfos != null && pInfos.InternalPlugins != null)
            {
                cfgvier = "";
                foreach(var pi in pInfos.InternalPlugins)
                {
                    var ver = pi.Version;
                    var name = pi.Name;
                    var type = pi.Type.ToString();
                    var subType = pi.SubType.ToString();
                    // Each plugin adds a line ending in a newline to one string, so two plugins
                    // give one list entry that spans two lines.
                    cfgvier += $"{name} {ver} {type} ({subType}) {Environment.NewLine}";
                }
            }
            var supInfo = new List<string>()
            {
                "--Server--",
                $"Version: {System.Reflection.Assembly.GetExecutingAssembly().GetName().Version}",
                $"DataPlugin: {pInfos.DataPluginTerm.Name} {pInfos.DataPluginTerm.Version} {pInfos.DataPluginTerm.Type}",
                $"DataPluginVendor: {pInfos.DataPluginTerm.SubType}",
                "InternalPlugins:",
                cfgvier ?? "",
                "ServerListenURL: " + serverlistenURL,
            };
            if (res.ExtendedSupportInfoLines != null)
                supInfo.AddRange(res.ExtendedSupportInfoLines);
            res.ExtendedSupportInfoLines = supInfo;
            return res;
        }
        /// <summary>
        /// Starts from the environment's configured translation. Scopes other than SmartTV also get
        /// room translations from the state DB, resolved through the current external layer, and
        /// merged in. If the merge returns null, the configured translation is returned unchanged.
        /// </summary>
        public Core.Model.eTLanguageTranslation GetTranslation(Core.Model.eTAuthToken token, string langCode)
        {
            var session = _SessionManager.GetStatsReference(token); //not needed or wanted metadata for this
            var envID = GetEnvID(session);
            var res = _Config.GetEnvTranslationConfig(envID, langCode);
            if(token.Scope != Core.Model.eTAPIScope.SmartTV)
            {
                var trans = _StateDBTranslations.GetTranslationForRooms(envID, langCode, _DataLayerExternal);
                var merged = Core.Model.Extensions.eTLanguageTranslationExtensions.Merge(trans, res);
                res = merged ?? res;
            }
            return res;
        }

        /// <summary>
        /// Returns a map from each supported language code of the environment to the value of the
        /// given key in that language. A null or empty key returns null, but only after the session
        /// lookup. Each language runs a full GetTranslation, including its session lookup and room
        /// merge.
        /// </summary>
        public IDictionary<string, string> GetTranslationsForKey(Core.Model.eTAuthToken token, string translationKey)
        {
            var session = _SessionManager.GetStatsReference(token); //not needed or wanted metadata for this
            var envID = GetEnvID(session);
            if (string.IsNullOrEmpty(translationKey)) return null;
            var cI = GetCustomerInfo(envID);
            var result = cI.SupportedLanguages.Select(x =>
            {
                var trans = GetTranslation(token, x.LanguageCode);
                var transRes = trans.Translations.Where(c => c.Key == translationKey).FirstOrDefault();
                return new { x.LanguageCode, transRes.Value };
            }).ToDictionary(x => x.LanguageCode, x => x.Value);

            return result;
        }

        /// <summary>
        /// Returns the global news configured for the caller's environment.
        /// </summary>
        public IEnumerable<Core.Model.eTNews> GetGlobalNews(Core.Model.eTAuthToken token)
        {
            var session = _SessionManager.GetStatsReference(token); //not needed or wanted metadata for this
            var envID = GetEnvID(session);
            return _Config.GetEnvGlobalNews(envID);
        }
        /// <summary>
        /// Returns the environment's practice news; removeTypesFilter is passed to the config layer
        /// unchanged.
        /// </summary>
        public IEnumerable<Core.Model.News.eTNewsEntry> GetPraxisNews(Core.Model.eTAuthToken token, IEnumerable<string> removeTypesFilter = null)
        {
            var session = _SessionManager.GetStatsReference(token); //not needed or wanted metadata for this
            var envID = GetEnvID(session);
            return _Config.GetEnvPraxisNews(envID, removeTypesFilter);
        }

        /// <summary>
        /// Looks up appointments by login code, sorted by visit start. hasExactlyOne means all of
        /// them belong to one patient, not that there is one appointment: three appointments for
        /// one patient give true, two patients give false. The patient is taken from the converted
        /// result only in that case, and is then attached with the exam name and flags to a new
        /// stats reference for the internal layers.
        /// </summary>
        public Core.Model.eTAppointmentResult GetAppointmentsByCode(DateTime appointmentDate, string code, ExternalAPI.Core.extLoginCodeMode codeKind, Core.Model.eTAuthToken token)
        {
            Core.Model.eTAppointmentResult result = null;
            var session = _SessionManager.GetStatsReference(token);
            var envID = GetEnvID(session);
            var departmentID = _Config.ResolveDepartmentID(envID);
            var config = _Config.GetEnvUIConfig(envID);
            var loginConfig = config.LoginConfig;
            var data = _DataLayerExternal.GetAppointmentsByCode(appointmentDate, loginConfig, code, codeKind, departmentID);
            var appointments = data?.OrderBy(x => x.FromVisitDatetime);
            var hasData = appointments != null && appointments.Count() > 0;
            // When appointments is null this is false, so the check below never reads result,
            // which stays null in that case.
            var hasExactlyOne = appointments != null ? appointments.GroupBy(x => x.PatientID).Count() == 1 : false;
            var physicans = _Config.GetEnvPhysicans(envID);
            Core.Model.eTPatient patient = null;
            // The converted result is null when the external layer returned no data; the internal
            // layers then receive a null result.
            if (appointments != null)
                result = Converter.ToIntResultModel(appointments, envID, _Config, physicans, "XX", ResolveTranslations);
            if (hasExactlyOne && result.WasSuccessfull)
            {
                patient = result.Appointments.Select(x => x.Patient).FirstOrDefault();
            }
            var examName = appointments != null ? appointments.Select(x => x.Examination).FirstOrDefault() : null;
            session = _SessionManager.GetStatsReference(token, Core.Model.eTOptionalMetaData.Create(patient, examName, hasData, hasExactlyOne));
            Utility.Execute(GetInternalDataLayersByEnvironment(session).Select(x => x.GetAppointments(session, appointmentDate, patient, result)));
            return result;
        }
        /// <summary>
        /// Same flow as the login-code lookup, but matches by the patient's birth date and
        /// initials. The caller's patient is replaced by the resolved one only when the match is
        /// unique and the conversion succeeded.
        /// </summary>
        public Core.Model.eTAppointmentResult GetAppointments(DateTime appointmentDate, Core.Model.eTPatient patient, Core.Model.eTAuthToken token)
        {
            Core.Model.eTAppointmentResult result = null;
            var session = _SessionManager.GetStatsReference(token);
            var envID = GetEnvID(session);
            var departmentID = _Config.ResolveDepartmentID(envID);
            var data = _DataLayerExternal.GetAppointmentsByInitials(appointmentDate, patient.Birth, patient.Initials, departmentID);
            var appointments = data?.OrderBy(x => x.FromVisitDatetime);
            var hasData = appointments != null && appointments.Count() > 0;
            var hasExactlyOne = appointments != null ? appointments.GroupBy(x => x.PatientID).Count() == 1 : false;
            var physicans = _Config.GetEnvPhysicans(envID);
            if (appointments != null)
                result = Converter.ToIntResultModel(appointments, envID, _Config, physicans, patient.Initials, ResolveTranslations);
            if (hasExactlyOne && result.WasSuccessfull)
            {
                patient = result.Appointments.Select(x => x.Patient).FirstOrDefault();
            }
            var examName = appointments != null ? appointments.Select(x => x.Examination).FirstOrDefault() : null;
            session = _SessionManager.GetStatsReference(token, Core.Model.eTOptionalMetaData.Create(patient, examName, hasData, hasExactlyOne));
            Utility.Execute(GetInternalDataLayersByEnvironment(session).Select(x => x.GetAppointments(session, appointmentDate, patient, result)));
            return result;
        }
        /// <summary>
        /// Paged appointment listing for one patient ID, where skip and results go to the external
        /// layer. The conversion is a deferred LINQ Select, so it runs again each time the returned
        /// sequence is enumerated, by the internal layers and by the caller alike.
        /// </summary>
        public IEnumerable<Core.Model.eTAppointment> GetAppointments(DateTime startDate, string patientID, Core.Model.eTAuthToken token, long skip = 0, long results = 10)
        {
            IEnumerable<Core.Model.eTAppointment> result = null;
            var session = _SessionManager.GetStatsReference(token);
            var envID = GetEnvID(session);
            var departmentID = _Config.ResolveDepartmentID(envID);

            var data = _DataLayerExternal.GetAppointments(patientID, startDate, departmentID, skip, results);
            var uiConfig = _Config.GetEnvUIConfig(envID);
            var physicans = _Config.GetEnvPhysicans(envID);
            if (data != null)
            {
                result = data.Select(x => Converter.ToIntModel(x, envID, uiConfig, physicans, ResolveTranslations));
            }

            Utility.Execute(GetInternalDataLayersByEnvironment(session).Select(x => x.GetAppointments(session, startDate, patientID, skip, results, result)));
            return result;
        }

        /// <summary>
        /// When the environment's adhoc status forbids more appointments, a NotCreatedByListFull
        /// result is built from the message without calling the external layer. Otherwise the
        /// appointment is created externally, a waiting-room entry is added, and the internal
        /// layers are notified. The day's adhoc counter goes up only when the result state is
        /// Created.
        /// </summary>
        public Core.Model.eTAdhocAppointment CreateAdhocAppointment(Core.Model.eTInfoMessage message, Core.Model.eTAuthToken token)
        {
            Core.Model.eTAdhocAppointment result = null;
            var session = _SessionManager.GetStatsReference(token);
            var envID = GetEnvID(session);
            // The message's external department ID is passed to the resolver, so a message can
            // point to a department other than the environment's default.
            var departmentID = _Config.ResolveDepartmentID(envID, message?.ExternalDepartmentID);
            var uiConfig = _Config.GetEnvUIConfig(envID);
            // The first room in the environment's adhoc room config supplies the fallback waiting
            // identifier used below.
            var adhocRoomCfg = _Config.GetEnvRoomsFromConfig(envID, Core.Model.eTRoomScope.Default_ADHOC).FirstOrDefault();
            Core.Model.eTAdhocCreateState adhocStatus = _Config.GetEnvUIConfig(envID).AdhocStatus;
            if (adhocStatus.AllowMoreAppointment)
            {
                session = _SessionManager.GetStatsReference(token, Core.Model.eTOptionalMetaData.Create(message.Patient));
                var waitingIdentifier = message.Message.MessageIdentifier;
                // An empty identifier in the message falls back to the configured adhoc room's
                // identifier.
                if (string.IsNullOrEmpty(waitingIdentifier))
                    waitingIdentifier = adhocRoomCfg.MessageIdentifier;
                var data = _DataLayerExternal.CreateAdhocAppointment(message.Patient.FirstName, message.Patient.Name,
                    message.Patient.Birth, Converter.ToExtModel(message.Patient.Sex), waitingIdentifier, message.Message.Message, departmentID);
                if (data != null)
                {
                    result = Converter.ToIntModel(data, _Config, uiConfig, envID, ResolveTranslations);
                }
                //waiting room entry hinzufügen
                AddAdhocWaitingRoomEntry(result, envID, departmentID);
                Utility.Execute(GetInternalDataLayersByEnvironment(session).Select(x => x.CreateAdhocAppointment(session, message, result)));

                if (result != null && result.State == Core.Model.eTAdhocAppointmentState.Created)
                    _StateDBService.AddAdhocAppointmentsForDay(envID, DateTime.Now);
            }
            else
            {
                result = Converter.ToIntAdhocModel(message, _Config, uiConfig, envID, departmentID, ResolveTranslations, Core.Model.eTAdhocAppointmentState.NotCreatedByListFull);
            }
            return result;
        }
        /// <summary>
        /// Adds a Waiting live-monitor entry for an adhoc appointment. The external waiting-room
        /// lookup is passed as a delegate, so that call is made only if ToWrEntry invokes it.
        /// </summary>
        private void AddAdhocWaitingRoomEntry(Core.Model.eTAdhocAppointment result, string envID, string departmentID)
        {
            var waitingRooms = _Config.GetEnvRoomsFromConfig(envID, Core.Model.eTRoomScope.Default_ADHOC);
            var wPE = Converter.ToWrEntry(result, departmentID, waitingRooms, () => _DataLayerExternal.GetWaitingRooms(departmentID));
            _StateLiveMonitor.AddOrUpdateWaitingRoomEntry(envID, departmentID, wPE, Core.Model.LiveMonitor.eTLiveMonitorPatientWaitingRoomStatus.Waiting);
        }
        /// <summary>
        /// Checks the appointment in with the external layer. On success it registers a SmartTV
        /// call number, registers the patient for web push, sets the QR code URL, adds a
        /// live-monitor entry, notifies the internal layers, and prints a ticket if a printer is
        /// mapped to the token. If the external layer returns null, a result is built from the
        /// message instead, and none of these side effects happen.
        /// </summary>
        public Core.Model.eTCheckinResult CheckinToWaitingRoom(Core.Model.eTCheckinMessage message, Core.Model.eTAuthToken token)
        {
            Core.Model.eTCheckinResult result = null;
            // The patient and examination from the message are attached to the stats reference
            // before any external call, so the internal layers see them even though they are
            // notified later.
            var session = _SessionManager.GetStatsReference(token, Core.Model.eTOptionalMetaData.Create(message?.Appointment?.Patient, message?.Appointment?.Examination));
            var envID = GetEnvID(session);
            var departmentID = _Config.ResolveDepartmentID(envID, message?.Appointment?.ExternalDepartmentID);
            var physicans = _Config.GetEnvPhysicans(envID);
            var customerInfo = GetCustomerInfo(envID);
            var data = _DataLayerExternal.CheckinToWaitingRoom(message.Appointment.AppointmentID, message.Appointment.Patient.PVSNeedsCard, departmentID);
            if (data != null)
            {
                result = Converter.ToIntResultModel(data, envID, _Config, physicans, ResolveTranslations);
            }
            if (result != null)
            {
                var wPE = Converter.ToWrEntry(result, departmentID);
                // The SmartTV service is resolved from the container on each check-in; its call
                // info supplies the number printed on the ticket.
                result.SmartTVCallInfo = GetSmartTVService().RegisterWaitingRoomCallDataset(wPE, token);
                var pushSrv = _Config.GetPushService(envID);
                // The key returned by the push service is used both in the code URL and as the QR
                // code content on the ticket.
                var webPushKey = pushSrv.RegisterPatient(message.Appointment.Patient, result);
                var codeUrl = RestAPI.Controllers.ImageCenterController.GetCodeUrl(envID, webPushKey);
                result.SmartTVWebPushRegisterCodeUrl = codeUrl;
                _StateLiveMonitor.AddOrUpdateWaitingRoomEntry(envID, departmentID, wPE, Core.Model.LiveMonitor.eTLiveMonitorPatientWaitingRoomStatus.Waiting);
                Utility.Execute(GetInternalDataLayersByEnvironment(session).Select(x => x.CheckinToWaitingRoom(session, message, result)));
                var deviceFound = _ExtDeviceService.GetFirstMappedDevices(token, Core.Model.Device.eTDeviceType.PrinterDevice);
                // Only a device that reports the printer type gets a ticket; any other result
                // means no print.
                if (deviceFound != null && deviceFound.DeviceType == Core.Model.Device.eTDeviceType.PrinterDevice)
                {
                    // The ticket contains, in order: a blank line, the large call number, fixed
                    // instruction texts, a QR code of the web-push key, the customer name and the
                    // current timestamp. The numeric arguments are layout values passed to the
                    // device model.
                    var exportContent = Core.Model.Device.eTDeviceExportContentExtensions.Create()
                    .Add(Core.Model.Device.DataTypes.eTDeviceExportDataString.CreateEmptyLine(40))
                    .Add(Core.Model.Device.DataTypes.eTDeviceExportDataString.CreateCenterBold_Large(result.SmartTVCallInfo.Combined, 18))
                    .Add(Core.Model.Device.DataTypes.eTDeviceExportDataString.CreateCenterBold("Ihre Aufruf-Nummer", Core.Model.Device.DataTypes.eTDeviceExportDataStringFontSize.Middle, 24))
                    .Add(Core.Model.Device.DataTypes.eTDeviceExportDataString.Create("Sie werden beim Terminbeginn über diese Nummer aufgerufen.", Core.Model.Device.DataTypes.eTDeviceExportDataStringFontSize.Normal, false, true, 32,36))
                    .Add(Core.Model.Device.DataTypes.eTDeviceExportDataQRCode.Create(webPushKey, 362, true,24))
                    .Add(Core.Model.Device.DataTypes.eTDeviceExportDataString.Create("Wenn Sie stattdessen über Ihr Smartphone aufgerufen werden wollen:", Core.Model.Device.DataTypes.eTDeviceExportDataStringFontSize.Normal, false,true, 32))
                    .Add(Core.Model.Device.DataTypes.eTDeviceExportDataString.Create("Scannen Sie diesen Code mit Ihrem Smartphone ein und folgen Sie den Anweisungen.", Core.Model.Device.DataTypes.eTDeviceExportDataStringFontSize.Normal, false, true, 32, 82))
                    .Add(Core.Model.Device.DataTypes.eTDeviceExportDataString.Create(customerInfo.CustomerName, Core.Model.Device.DataTypes.eTDeviceExportDataStringFontSize.Tiny, false,true, 5))
                    .Add(Core.Model.Device.DataTypes.eTDeviceExportDataString.Create(DateTime.Now.ToString("dd.MM.yyyy HH:mm:ss") ?? "", Core.Model.Device.DataTypes.eTDeviceExportDataStringFontSize.Tiny, false, true, 32, 83));

                    // The print task is started and not awaited, so the check-in returns without
                    // waiting for the printer.
                    var qTask = _ExtDeviceService.TryExecuteDeviceActionAsync(deviceFound, exportContent);
                }
            }
            else
            {
                result = Converter.ToIntResultModel(message, envID, _Config, physicans, ResolveTranslations);
            }
            return result;
        }

        /// <summary>
        /// Sends a patient message through the external layer. On success the stats reference is
        /// fetched again with a message-send metadata entry, which CheckAllowMoreMessages then
        /// reads as the sent count. The live-monitor entry and the internal-layer notification
        /// happen whether or not the send succeeded.
        /// </summary>
        public Core.Model.eTInfoMessageResult SendInfoMessage(Core.Model.eTInfoMessage message, Core.Model.eTAuthToken token)
        {
            Core.Model.eTInfoMessageResult result = null;
            var session = _SessionManager.GetStatsReference(token);
            var envID = GetEnvID(session);
            var departmentID = _Config.ResolveDepartmentID(envID, message?.ExternalDepartmentID);
            var uiConfig = GetEnvUIConfig(token);
            var extResult = _DataLayerExternal.SendInfoMessage(Converter.ToExtModel(message), departmentID);
            if (extResult)
            {
                session = _SessionManager.GetStatsReference(token, Core.Model.eTOptionalMetaData.CreateMessageSendEntry());
            }
            // Chooses the success or failure translation keys from the environment's message
            // feedback config.
            GetMessagesResultText(session, extResult, out string headerTranslationkey, out string infoTranslationKey);
            result = new Core.Model.eTInfoMessageResult
            {
                HeaderTranslationKey = headerTranslationkey,
                InfoTranslationKey = infoTranslationKey,
                WasSuccessfull = extResult,
                AllowMoreMessages = CheckAllowMoreMessages(session, extResult),
                Message = message,
            };
            _StateLiveMonitor.AddUserMessagesEntry(envID, departmentID, result);
            Utility.Execute(GetInternalDataLayersByEnvironment(session).Select(x => x.SendInfoMessage(session, result)));
            return result;
        }

        /// <summary>
        /// Fetches check-in records by birth date and initials, then keeps a record if any one of
        /// these holds: a non-empty patient ID matches, both non-empty first and last names match,
        /// or the birth date matches. A record with the same birth date but another name is kept by
        /// the last test. The result is a deferred Select, so the filter and conversion run again
        /// on each enumeration.
        /// </summary>
        public IEnumerable<Core.Model.eTEnvironmentRoomEntry> GetCheckinState(DateTime appointmentDate, Core.Model.eTPatient patient, Core.Model.eTAuthToken token)
        {
            IEnumerable<Core.Model.eTEnvironmentRoomEntry> result = null;
            var session = _SessionManager.GetStatsReference(token);
            var envID = GetEnvID(session);
            var departmentID = _Config.ResolveDepartmentID(envID);
            var data = _DataLayerExternal.GetCheckinState(appointmentDate, patient.Birth, patient.Initials, departmentID);
            if (data != null)
            {
                var item = data.Where(x =>
                {
                    bool isDepartmentMatch = x.DepartmentID == departmentID;
                    bool isPeopleMatch = !string.IsNullOrEmpty(patient.ID) && x.PatientID == patient.ID;
                    bool isSexMatch = x.PatientSex == Converter.ToExtModel(patient.Sex);
                    bool birthInSync = x.PatientBirth == patient.Birth;
                    bool nameHasValue = !string.IsNullOrEmpty(patient.FirstName) && x.PatientFirstName == patient.FirstName;
                    bool secondNameHasValue = !string.IsNullOrEmpty(patient.Name) && x.PatientName == patient.Name;
                    if (isPeopleMatch)
                        return true;
                    if (nameHasValue && secondNameHasValue)
                        return true;
                    if (birthInSync)
                        return true;
                    return false;
                });
                result = item.Select(x => Converter.ToIntModel(x, envID, ResolveTranslations));
            }
            Utility.Execute(GetInternalDataLayersByEnvironment(session).Select(x => x.GetCheckinState(session, appointmentDate, patient, result)));
            return result;
        }
        /// <summary>
        /// Always returns true, since result is never reassigned; delivery to the internal layers
        /// does not affect the return value.
        /// </summary>
        public bool SendFeedbackMessage(Core.Model.eTFeedbackMessage message, Core.Model.eTAuthToken token)
        {
            var result = true;
            var session = _SessionManager.GetStatsReference(token);
            var uiConfig = GetEnvUIConfig(token);
            // When the feedback page is off, any choice the client sent is forced to undefined.
            if(uiConfig.ShowCustomerFeedbackPage == false)
            {
                //Hack da falsch am client falsch gesetzt
                message.Choice = Core.Model.eTFeedbackMessageOption.undefined;
            }

            Utility.Execute(GetInternalDataLayersByEnvironment(session).Select(x => x.SendFeedbackMessage(session, message)));
            return result;
        }



        /// <summary>
        /// Returns the external layer's waiting rooms for the resolved department, or null when it
        /// returns none; skip and results are not passed on.
        /// </summary>
        public IEnumerable<Core.Model.eTRoomEntry> GetPluginWaitingRooms(Core.Model.eTAuthToken token, long skip = 0, long results = 10)
        {
            IEnumerable<Core.Model.eTRoomEntry> result = null;
            var session = _SessionManager.GetStatsReference(token);
            var envID = GetEnvID(session);
            var departmentID = _Config.ResolveDepartmentID(envID);
            var data = _DataLayerExternal.GetWaitingRooms(departmentID);
            if (data != null)
            {
                result = Converter.ToIntModel(data);
            }
            return result;
        }
        /// <summary>
        /// Returns the external layer's surgery rooms for the resolved department, or null when it
        /// returns none.
        /// </summary>
        public IEnumerable<Core.Model.eTRoomEntry> GetPluginSurgeryRooms(Core.Model.eTAuthToken token, long skip = 0, long results = 10)
        {
            IEnumerable<Core.Model.eTRoomEntry> result = null;
            var session = _SessionManager.GetStatsReference(token);
            var envID = GetEnvID(session);
            var departmentID = _Config.ResolveDepartmentID(envID);
            var data = _DataLayerExternal.GetSurgeryRooms(departmentID);
            if (data != null)
            {
                result = Converter.ToIntModel(data);
            }
            return result;
        }

        /// <summary>
        /// Departments are not filtered by department; all of them are converted with the
        /// environment ID.
        /// </summary>
        public IEnumerable<Core.Model.eTDepartment> GetPluginDepartments(Core.Model.eTAuthToken token, long skip = 0, long results = 10)
        {
            IEnumerable<Core.Model.eTDepartment> result = null;
            var session = _SessionManager.GetStatsReference(token);
            var envID = GetEnvID(session);
            var data = _DataLayerExternal.GetDepartments();
            if (data != null)
            {
                result = Converter.ToIntModel(data, envID);
            }
            return result;
        }

        /// <summary>
        /// Returns the external layer's examinations for the resolved department, or null when it
        /// returns none.
        /// </summary>
        public IEnumerable<Core.Model.eTExamination> GetPluginExaminations(Core.Model.eTAuthToken token, long skip = 0, long results = 10)
        {
            IEnumerable<Core.Model.eTExamination> result = null;
            var session = _SessionManager.GetStatsReference(token);
            var envID = GetEnvID(session);
            var departmentID = _Config.ResolveDepartmentID(envID);
            var data = _DataLayerExternal.GetExaminations(departmentID);
            if (data != null)
            {
                result = Converter.ToIntModel(data);
            }
            return result;
        }
        /// <summary>
        /// Returns the external layer's physicians for the resolved department, or null when it
        /// returns none.
        /// </summary>
        public IEnumerable<Core.Model.eTPhysican> GetPluginPhysicans(Core.Model.eTAuthToken token, long skip = 0, long results = 10)
        {
            IEnumerable<Core.Model.eTPhysican> result = null;
            var session = _SessionManager.GetStatsReference(token);
            var envID = GetEnvID(session);
            var departmentID = _Config.ResolveDepartmentID(envID);
            var data = _DataLayerExternal.GetPhysicans(departmentID);
            if (data != null)
            {
                result = Converter.ToIntModel(data);
            }
            return result;
        }

        /// <summary>
        /// Builds a telemetry value for one environment and registers it under "ENV_" plus the ID;
        /// for environment A the key is ENV_A. ENV_PLUGINS holds one entry for the term plugin and
        /// one per internal plugin GUID, each already serialised to a JSON string, so the outer
        /// JSON contains nested JSON strings. Two internal plugins with the same GUID leave only
        /// the last one. Failures are logged only.
        /// </summary>
        private void ExtendTelemetrieValues(string envID)
        {
            try
            {
                _Logger.LogInformation($"ExtendTelemetrieValues: ENVID: {envID}");
                var uiConfig = _Config.GetEnvUIConfig(envID);
                var plInfos = GetPluginMetaInfos(envID);
                var pluginList = new Dictionary<string, Dictionary<string, object>>()
                {
                    { "ENV_PLUGINS", new Dictionary<string, object>() },
                    { "ENV_CONFIG", new Dictionary<string, object>()
                        {
                            { "ShowUserStatsPageIfAvailable", uiConfig.ShowUserStatsPageIfAvailable },
                        }}
                };
                var plMainInfos = new { Name = plInfos.DataPluginTerm.Name, Type = plInfos.DataPluginTerm.Type.ToString(), SubType = plInfos.DataPluginTerm.SubType.ToString(), Version = plInfos.DataPluginTerm.Version };
                var intPluginInfos = plInfos.InternalPlugins.Select(x => new { Key = x.ID.ToString(), Values = new { Name = x.Name, Type = x.Type.ToString(), SubType = x.SubType.ToString(), Version = x.Version } }).ToList();
                pluginList["ENV_PLUGINS"]["DataPluginTerm"] = JsonConvert.SerializeObject(plMainInfos);
                foreach (var item in intPluginInfos)
                {
                    pluginList["ENV_PLUGINS"][item.Key] = JsonConvert.SerializeObject(item.Values);
                }
                var jsonPluginInfo = JsonConvert.SerializeObject(pluginList);
                _telemetryExtender.RegisterStaticTelemetryValue("ENV_" + envID, jsonPluginInfo);
            }
            catch (Exception ex)
            {
                _Logger.LogError(ex, "[DL] ExtendTelemetrieValues failed");
            }
        }
        /// <summary>
        /// Returns false whenever the send failed. Otherwise it compares the sent count from
        /// metadata, or 0 when the key is absent, with the configured maximum: with a maximum of 3,
        /// a count of 2 allows more and a count of 3 does not.
        /// </summary>
        private bool CheckAllowMoreMessages(Core.Model.eTSessionReference statsRef, bool extResponse)
        {
            var envID = GetEnvID(statsRef);
            var uiConfig = _Config.GetEnvUIConfig(envID);
            var allowMax = uiConfig.MaxAllowedUserInfoMessagesPerPatientSession;
            var messagesSend = 0;
            if (statsRef.MetaData.ContainsKey("IsMessageSendMeta"))
            {
                messagesSend = (int)statsRef.MetaData["IsMessageSendMeta"];
            }
            if (!extResponse) return false;
            return messagesSend < allowMax;
        }
        /// <summary>
        /// Both keys come from the same feedback config, chosen by the same success flag.
        /// </summary>
        private void GetMessagesResultText(Core.Model.eTSessionReference statsRef, bool extResponse, out string headerTranslationKey, out string infoTranslationKey)
        {
            var envID = GetEnvID(statsRef);
            var uimFeedbac = _Config.GetEnvUIConfig(envID).MessageFeedbackConfig;
            headerTranslationKey = extResponse ? uimFeedbac.HeaderSuccessTranslationKey : uimFeedbac.HeaderFailedTranslationKey;
            infoTranslationKey = extResponse ? uimFeedbac.InfoSuccessTranslationKey : uimFeedbac.InfoFailedTranslationKey;
        }
        /// <summary>
        /// Passed to converters as a delegate; it uses whichever external layer is current when the
        /// converter calls it.
        /// </summary>
        private Core.Model.eTTranslationHelperResult ResolveTranslations(Core.Model.eTTranslationHelper helper)
        {
            return _StateDBTranslations.ResolveRoomTranslation(helper, this._DataLayerExternal);
        }


        /// <summary>
        /// Erzeugt auf Basis des vorhandenen Datenpools eine Liste der Interne Datalayer
        /// </summary>
        /// <param name="token"></param>
        /// <returns></returns>
        private IEnumerable<InternalAPI.DataLayerInt> GetInternalDataLayersByEnvironment(Core.Model.eTAuthToken token) 
        {
            // Resolves the session without extra metadata and continues with its environment ID.
            var session = _SessionManager.GetStatsReference(token);
            return GetInternalDataLayersByEnvironment(session);
        }
        /// <summary>
        /// Erzeugt auf Basis des vorhandenen Datenpools eine Liste der Interne Datalayer
        /// </summary>
        /// <param name="sessionRef"></param>
        /// <returns></returns>
        private IEnumerable<InternalAPI.DataLayerInt> GetInternalDataLayersByEnvironment(Core.Model.eTSessionReference sessionRef)
        {
            // A null session reference gives a null ID, which matches no dictionary key, so the
            // result is an empty list.
            return GetInternalDataLayersByEnvironment(sessionRef?.EnvironmentID);
        }
        /// <summary>
        /// Erzeugt auf Basis des vorhandenen Datenpools eine Liste der Interne Datalayer
        /// </summary>
        /// <param name="envID"></param>
        /// <returns></returns>
        private IEnumerable<InternalAPI.DataLayerInt> GetInternalDataLayersByEnvironment(string envID)
        {
            // ToList copies the matching layers into a new list, so callers iterate a snapshot
            // that later clears or appends do not change.
            List<InternalAPI.DataLayerInt> result = _DataLayersInternal.Where(x => x.Key == envID)
                .SelectMany(x =>x.Value)
                .ToList();
            return result;
        }

        private string GetEnvID(Core.Model.eTSessionReference statsRef)
        {
            // Has no null check, so a null session reference throws here.
            return statsRef.EnvironmentID;
        }
        /// <summary>
        /// Resolves the token's environment and returns its plugin metadata.
        /// </summary>
        public eTPluginInfos GetPluginMetaInfos(Core.Model.eTAuthToken token)
        {
            var session = _SessionManager.GetStatsReference(token); //not needed or wanted metadata for this
            var envID = GetEnvID(session);
            return GetPluginMetaInfos(envID);
        }
        /// <summary>
        /// Describes the external term plugin and the environment's internal plugins. Without an
        /// external layer, placeholders appear instead: an empty GUID, "-Not loaded-" and type
        /// None. Names come from the plugin implementation assemblies, while versions come from the
        /// assembly of the wrapper object (DataLayerExt or DataLayerInt) on which GetType is
        /// called.
        /// </summary>
        private eTPluginInfos GetPluginMetaInfos(string envID)
        {
            var internalLayers = _DataLayersInternal.ContainsKey(envID) ? _DataLayersInternal[envID] : new List<InternalAPI.DataLayerInt>();
            var grpm = new eTPluginInfos
            {
                DataPluginTerm = new eTPluginMetaInfos
                {
                    ID = _DataLayerExternal != null ? _DataLayerExternal.TermPluginID : System.Guid.Empty,
                    Name = _DataLayerExternal != null ? _DataLayerExternal.TermPluginImpType.Assembly.GetName().Name : "-Not loaded-",
                    Type = _DataLayerExternal != null ? _DataLayerExternal.TermPluginType : ExternalAPI.PluginTypeEnum.None,
                    SubType = _DataLayerExternal != null ? _DataLayerExternal.TermPluginSubType : ExternalAPI.PluginSubTypeEnum.None,
                    Version = _DataLayerExternal != null ? _DataLayerExternal.GetType().Assembly.GetName().Version.ToString() : "-Not loaded-",
                },
                InternalPlugins = internalLayers.Select(x =>
                {
                var p = new eTPluginMetaInfos
                {
                    ID = x.PluginID,
                    Name = x.PluginImpType.Assembly.GetName().Name.ToString(),
                    Type = x.PluginType,
                    SubType = x.PluginSubType,
                    Version = x.GetType().Assembly.GetName().Version.ToString(),
                };
                return p;
                })
            };
            return grpm;
        }
        /// <summary>
        /// Plugin metadata for one environment: the term plugin of the external layer and the
        /// internal plugins.
        /// </summary>
        public class eTPluginInfos
        {
            public eTPluginMetaInfos DataPluginTerm { get; set; }
            public IEnumerable<eTPluginMetaInfos> InternalPlugins { get; set; }
        }
        /// <summary>
        /// Metadata for a single plugin, as filled in by GetPluginMetaInfos.
        /// </summary>
        public class eTPluginMetaInfos
        {
            public System.Guid ID { get; set; }
            public string Name { get; set; }
            public ExternalAPI.PluginTypeEnum Type { get; set; }
            public ExternalAPI.PluginSubTypeEnum SubType { get; set; }
            public string Version { get; set; }
        }

        /// <summary>
        /// Resolved from the container on every call; GetService returns null if the service is not
        /// registered.
        /// </summary>
        private Services.SignalR.SmartTV.ISmartTVService GetSmartTVService()
        {
            return _ServiceProvider.GetService<Services.SignalR.SmartTV.ISmartTVService>();
        }
    }
}
