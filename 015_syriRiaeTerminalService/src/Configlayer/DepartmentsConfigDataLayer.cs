/*
 * Keeps one configuration layer per department, built from a server config file in the default
 * settings folder, and routes every environment-scoped request to the layer that matches it. Init
 * runs once: it writes the service listen URL into the web apps' JSON configs and then loads the
 * layers. From then on, a watcher on srvConf.json reloads everything and notifies registered
 * callbacks. Once SetDatalayer is called, a timer also reloads outdated configs and adds mappings
 * for departments that the external data layer reports. Loading and snapshots share the static
 * lock mSYNC, while the callback list uses mSync.
 */
using syriRia.eTerminalService.Configlayer.FileSystemConfigs;
using syriRia.eTerminalService.Configlayer.FileSystemConfigs.Files;
using syriRia.eTerminalService.Configlayer.FileSystemConfigs.Model;
using syriRia.eTerminalService.Core.Model;
using syriRia.eTerminalService.Core.Model.Exceptions;
using syriRia.eTerminalService.Core.Model.News;
using syriRia.eTerminalService.Core.Model.Settings;
using syriRia.eTerminalService.Datalayer.External;
using syriRia.eTerminalService.ExternalAPI.Term;
using syriRia.eTerminalService.Services.AppInsight;
using syriRia.eTerminalService.Services.AzureWebPushService;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Timers;

namespace syriRia.eTerminalService.Configlayer
{
    /// <summary>
    /// Each lookup resolves a department or environment ID to a running IConfigDataLayer. Outside
    /// department mode, an unknown ID falls back to the default layer. When no running layer can be
    /// found, the lookup throws eTEnvironmentSessionException.
    /// </summary>
    public class DepartmentsConfigDataLayer : IDepartmentsConfigDataLayer
    {
        #region private Properties
        private readonly ILogger<DepartmentsConfigDataLayer> _Logger;

        private readonly IConfiguration _SystemConfig;
        private readonly IServiceProvider _ServiceProvider;
        private readonly IMDTelemetryExtender _TelemetryExtender;


        /// <summary>
        /// This is true only after a load in which department mode is switched on and the
        /// dictionary holds more than one entry, meaning the default entry plus at least one
        /// enabled mapping.
        /// </summary>
        private bool mIsDepartmentModeEnabled;
        private string mDefaultEnvironmentSettingsRootDir;
        /// <summary>
        /// This holds the path passed to Init. Every reload re-resolves the departments root from
        /// it, because the server config may override it.
        /// </summary>
        private string mOriginalOtherEnvironmentSettingsRootDir;
        /// <summary>
        /// This is the resolved departments root. New department mappings get their folder under
        /// it.
        /// </summary>
        private string mOtherEnvironmentSettingsRootDir;

        /// <summary>
        /// This is set by the first InitInternal that reaches the watcher setup. InitDefaultIF
        /// loads lazily while it is false, and the watcher is created only once.
        /// </summary>
        private bool mServerInitDone;
        private DummyServerConfigFile mSrvConfig;
        private FileSystemWatcher mServerSettingsChangedWatcher;
        /// <summary>
        /// The key is the department ID. The default entry uses the configured DefaultDepartmentID,
        /// so a mapping with the same ID shares its slot.
        /// </summary>
        private Dictionary<string, IConfigDataLayer> mDepartmentConfigs;

        /// <summary>
        /// Both lock objects are static, so every instance of this class shares them. mSync guards
        /// the callback list and the firing of callbacks.
        /// </summary>
        private static object mSync = new();
        /// <summary>
        /// This lock guards loading, reloading and the dictionary snapshots. Lookups therefore wait
        /// while a reload rebuilds mDepartmentConfigs.
        /// </summary>
        private static object mSYNC = new();

        private List<Action<eTUIConfigState>> mSettingsChangedCallbacks;
        private System.Timers.Timer mDepartmentWatchTimer;
        private DataLayerExt _DataLayerExt;
        private bool mInitDone;
        /// <summary>
        /// This records when the last department scan succeeded. While it is null, the next timer
        /// tick scans right away.
        /// </summary>
        private DateTime? mLastCheck;
        /// <summary>
        /// This is the last write time of srvConf.json that was handled. Watcher events that carry
        /// the same timestamp are ignored.
        /// </summary>
        private DateTime mLastRead = DateTime.MinValue;
        #endregion

        #region Public Constructors 
        public DepartmentsConfigDataLayer(ILogger<DepartmentsConfigDataLayer> logger,
                                          IConfiguration systemConfig,
                                          IServiceProvider serviceProvider,
                                          IMDTelemetryExtender telemetryExtender)
        {
            this._Logger = logger;
            this._SystemConfig = systemConfig;
            this._ServiceProvider = serviceProvider;
            this._TelemetryExtender = telemetryExtender;

        }

        #endregion

        #region Public Properties
        public bool IsDepartmentModeEnabled { get => this.mIsDepartmentModeEnabled; private set => this.mIsDepartmentModeEnabled = value; }
        public string DefaultEnvironmentSettingsRootDir { get => this.mDefaultEnvironmentSettingsRootDir; private set => this.mDefaultEnvironmentSettingsRootDir = value; }
        public string OtherEnvironmentSettingsRootDir { get => this.mOtherEnvironmentSettingsRootDir; private set => this.mOtherEnvironmentSettingsRootDir = value; }
        #endregion


        #region Implementation IDepartmentsConfigDataLayer -> Public Methods 
        /// <summary>
        /// The timer is only created or restarted when a different data layer instance is passed
        /// in. Passing the same instance again does nothing.
        /// </summary>
        void IDepartmentsConfigDataLayer.SetDatalayer(DataLayerExt dataLayerExt)
        {
            if (_DataLayerExt != dataLayerExt)
            {
                this._DataLayerExt = dataLayerExt;
                InitTimerIF();
            }
        }

        /// <summary>
        /// This is the one entry point. The flag and mSYNC make later calls no-ops, and a
        /// concurrent InitDefaultIF waits until the first load finishes.
        /// </summary>
        void IDepartmentsConfigDataLayer.Init(string defaultEnvironmentSettingsRootDir, string otherEnvironmentSettingsRootDir)
        {
            lock (mSYNC)
            {
                //---------------------------------------------
                //-- just one entry point ->  call only once <-
                //---------------------------------------------
                if (!this.mInitDone)
                {
                    // The original path must be stored before InitInternal runs, because
                    // InitInternal reads it to resolve OtherEnvironmentSettingsRootDir.
                    this.mOriginalOtherEnvironmentSettingsRootDir = otherEnvironmentSettingsRootDir;
                    this.DefaultEnvironmentSettingsRootDir = defaultEnvironmentSettingsRootDir;

                    #region try eTerminal WEB-Config Update
                    string urlService = GetServiceListenURL();

                    // Each call sets one top-level key in one web app's JSON file to the listen
                    // URL. For example, client/eTerminal-config.json gets its eTerminalHost key
                    // set. A missing file is only logged.
                    UpdateWebConfigs(urlService, "client", "eTerminal-config.json", "eTerminalHost");
                    UpdateWebConfigs(urlService, "waitingroomdashboard", "smartTV-config.json", "serverUrl");
                    UpdateWebConfigs(urlService, "admin", "eTerminalAdmin-config.json", "serverUrl");

                    #endregion
                    InitInternal(defaultEnvironmentSettingsRootDir);
                    // InitInternal catches its own exceptions. The flag is therefore set even if
                    // loading failed, and a later lazy InitDefaultIF still retries because
                    // mServerInitDone stayed false.
                    this.mInitDone = true;
                }
            }
        }

        /// <summary>
        /// The list is created on first use. A delegate that is already registered, by delegate
        /// equality, is not added a second time.
        /// </summary>
        void IDepartmentsConfigDataLayer.RegisterSettingsChangedCallback(Action<eTUIConfigState> callback)
        {
            lock (mSync)
            {
                if (this.mSettingsChangedCallbacks == null)
                {
                    this.mSettingsChangedCallbacks = new List<Action<eTUIConfigState>>();
                }

                if (this.mSettingsChangedCallbacks.Contains(callback) == false)
                {
                    this.mSettingsChangedCallbacks.Add(callback);
                }
            }
        }
        #endregion



        #region Calls from injected Configdatalayer

        /// <summary>
        /// Holt die PVS-Module der ausgewählten dataLayerExt
        /// zusätzlwich noch MDModule für jede Abteilung
        /// </summary>
        /// <remarks >Der module key ist pro aktivierter Abteilung einzigartig</remarks>
        /// <returns>Config Objekt</returns>
        eTPPEnvironmentSettings IDepartmentsConfigDataLayer.GetEnvironmentModuleSettings()
        {
            // This makes sure the server config and the layers are loaded before mSrvConfig is
            // read.
            this.InitDefaultIF();

            DummyExtModule extModule = this.mSrvConfig.ExternalModules;
            // Internal modules are gathered from every layer in the snapshot, the default one
            // included, whether or not it is running.
            List<eTModuleInt> internalModules = this.GetDepartmentConfigsSnapshot().SelectMany(x => x.Value.GetInternalModuleSettings()).ToList();

            eTPPEnvironmentSettings settings = new eTPPEnvironmentSettings()
            {
                ExternalModule = new eTModuleExt() { PVSKey = Guid.Parse(extModule.PVSPlugin), TermKey = Guid.Parse(extModule.TerminPlugin) },
                InternalModules = internalModules
            };
            return settings;
        }

        /// <summary>
        /// Only running layers are included. If two layers share an EnvironmentID, Add throws, that
        /// entry is logged and skipped, and the rest are still returned.
        /// </summary>
        Dictionary<string, eTSmartTVConfig> IDepartmentsConfigDataLayer.GetEnvironmentWaitingRoomConfigs()
        {
            Dictionary<string, eTSmartTVConfig> configsList = new Dictionary<string, eTSmartTVConfig>();

            foreach (KeyValuePair<string, IConfigDataLayer> entry in this.GetDepartmentConfigsSnapshot())
            {
                try
                {
                    if (entry.Value.IsRunning)
                    {
                        configsList.Add(entry.Value.EnvironmentID, entry.Value.GetWaitingRoomConfig());
                    }
                }
                catch (Exception ex)
                {
                    this._Logger.LogError(ex, "Could not add EnvWRConfig: " + entry.Value.EnvironmentID);
                }
            }
            return configsList;
        }

        /// <summary>
        /// GetLayerByDepartmentID throws eTEnvironmentSessionException when no running layer is
        /// found, so the caller never gets null here.
        /// </summary>
        string IDepartmentsConfigDataLayer.ResolveEnvironmentID(string departmentID)
        {
            IConfigDataLayer layer = this.GetLayerByDepartmentID(departmentID);
            string environment = layer.EnvironmentID;
            return environment;
        }

        /// <summary>
        /// Resolves the department identifier.
        /// </summary>
        /// <param name="environmentID">The environment identifier.</param>
        /// <param name="externalDepartmentIDFromData">The external department identifier from data. This parameter is for api/v2/* only</param>
        /// <returns></returns>
        string IDepartmentsConfigDataLayer.ResolveDepartmentID(string environmentID, string externalDepartmentIDFromData = null)
        {
            IConfigDataLayer layer = this.GetLayerByEnvironmentID(environmentID);

            string departmentID = layer.DepartmentID;

            return departmentID;
        }

        /// <summary>
        /// The result is false whenever the resolver throws, that is, when no layer is found or the
        /// layer is not running. Outside department mode, an unknown ID resolves to the default
        /// layer and therefore reports true.
        /// </summary>
        bool IDepartmentsConfigDataLayer.GetEnvironmentIsActive(string environmentID)
        {
            bool result = false;
            try
            {
                IConfigDataLayer layer = this.GetLayerByEnvironmentID(environmentID);
                result = layer != null;
            }
            catch
            {
            }
            return result;
        }

        IEnumerable<eTEnvironmentEntry> IDepartmentsConfigDataLayer.GetAllActiveEnvironments()
        {
            // Every layer is projected first and then filtered on IsRunning. Layers whose mapping
            // is enabled but which failed to start are therefore left out.
            var envList = this.GetDepartmentConfigsSnapshot().Select(x => new eTEnvironmentEntry()
            {
                Enabled = x.Value.IsRunning,
                EnvironmentID = x.Value.EnvironmentID,
                DepartmentID = x.Value.DepartmentID,
                DepartmentDisplayName = x.Value.DepartmentDisplayName,
                ConfigRootPath = x.Value.ConfigRootPath
            }).Where(x => x.Enabled).ToList();

            return envList;
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// This is registered on every environment layer during each load. It forwards that layer's
        /// state to this object's subscribers.
        /// </summary>
        private void On_EnvironmentConfigChanged(eTUIConfigState state)
        {
            FireSettingsChanged(state);
        }

        /// <summary>
        /// Callbacks run while mSync is held, so registration waits until all of them have run. An
        /// exception in one callback is logged and the remaining callbacks still run.
        /// </summary>
        private void FireSettingsChanged(eTUIConfigState state)
        {
            lock (mSync)
            {
                if (this.mSettingsChangedCallbacks != null)
                {
                    foreach (var changed in this.mSettingsChangedCallbacks)
                    {
                        try
                        {
                            changed.Invoke(state);
                        }
                        catch (Exception ex)
                        {
                            this._Logger.LogError(ex, "DEP-Environment-Settings ENV:" + state?.EnvironmentID + " reload failed");
                        }
                    }
                }
            }
        }
        #endregion

        #region Private Internal Handling
        private void InitTimerIF()
        {
            if (this.mDepartmentWatchTimer == null)
            {
                // The timer ticks every 10 seconds and keeps repeating. The elapsed handler stops
                // and restarts it around its own work.
                this.mDepartmentWatchTimer = new System.Timers.Timer(TimeSpan.FromSeconds(10).TotalMilliseconds);
                this.mDepartmentWatchTimer.Elapsed += this.On_DepartmentWatchTimer_Elapsed;
                this.mDepartmentWatchTimer.AutoReset = true;
                this.mDepartmentWatchTimer.Enabled = true;
            }
            else
            {
                this.mDepartmentWatchTimer.Start();
            }
        }

        /// <summary>
        /// The timer is stopped while a tick runs, so a slow scan or reload never overlaps with the
        /// next tick. The finally block restarts it even after an error.
        /// </summary>
        private void On_DepartmentWatchTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            try
            {
                mDepartmentWatchTimer.Stop();
                this.HandleUpgradeSettingsIF();

                // A scan runs when none has succeeded yet, or when more time has passed than
                // SearchForNewDepartmentsTimer. For example, with a 60 s setting and 10 s ticks,
                // the scan runs on the first tick that comes more than 60 s after the last
                // success.
                if (!mLastCheck.HasValue || mSrvConfig.DepartmentMappings.SearchForNewDepartmentsTimer.TotalMilliseconds < (DateTime.Now - mLastCheck.Value).TotalMilliseconds)
                {
                    // A false result, which happens when there is no data layer yet, leaves
                    // mLastCheck unchanged. The scan is then tried again on the next tick.
                    if (this.HandleDepartmentUpdate())
                    {
                        mLastCheck = DateTime.Now;
                    }
                }
            }
            catch (Exception ex)
            {
                this._Logger.LogError(ex, "Update department config failed");
            }
            finally
            {
                this.mDepartmentWatchTimer.Start();
            }
        }

        /// <summary>
        /// This compares the data layer's department list with the mappings in the server config.
        /// Missing mappings are added and empty display names are filled, and the file is saved
        /// only if something changed. The new mappings are not loaded into mDepartmentConfigs here;
        /// that happens at the next InitInternal.
        /// </summary>
        private bool HandleDepartmentUpdate()
        {
            bool result = false;
            bool needUpdate = false;
            if (this._DataLayerExt == null)
            {
                this._Logger.LogWarning("department Manger has no datalayer yet.");
                return result;
            }

            IEnumerable<IDepartment> departments = this._DataLayerExt.GetDepartments();

            DummyDepartmentMappings mappings = this.mSrvConfig.DepartmentMappings;
            // The copy collects the additions. It replaces the mapping list only after every
            // department has been checked.
            List<DummyDepartmentMapping> expandedMappings = mappings.Mappings.ToList();

            foreach (IDepartment dep in departments)
            {
                // This lazy query is enumerated again by each check below. It always runs against
                // the unmodified mapping list, not the copy.
                IEnumerable<DummyDepartmentMapping> existing = mappings.Mappings.Where(x => x.DepartmentID == dep.DepartmentID);

                foreach (var entry in existing)
                {
                    //---------------------------------------------------
                    //-- Fallback bei Veralteten Steuerungen
                    //---------------------------------------------------
                    if (entry != null && string.IsNullOrEmpty(entry.DepartmentDisplayName) && !string.IsNullOrEmpty(dep.Department))
                    {
                        // This edits the mapping object in place. The object is also in
                        // expandedMappings, so the filled name is saved along with it.
                        entry.DepartmentDisplayName = dep.Department;
                        needUpdate = true;
                    }
                }

                if (existing == null || existing.Count() == 0)
                {
                    // A new department gets its enabled flag from EnableNewDepartmentsByDefault
                    // and a fresh GUID as its environment ID. Its folder is
                    // OtherEnvironmentSettingsRootDir plus the sanitized department ID.
                    DummyDepartmentMapping newDepartment = new DummyDepartmentMapping()
                    {
                        Enabled = mappings.EnableNewDepartmentsByDefault,
                        ConfigRootPath = Path.Combine(this.OtherEnvironmentSettingsRootDir, ReplaceInvalidChars(dep.DepartmentID)),
                        DepartmentID = dep.DepartmentID,
                        DepartmentDisplayName = dep.Department,
                        EnvironmentID = Guid.NewGuid().ToString()
                    };

                    expandedMappings.Add(newDepartment);
                    needUpdate = true;
                }
                else if (existing != null && existing.Count() > 1)
                {
                    // Duplicate mappings for one department are only logged. Lookups later use the
                    // first matching layer.
                    this._Logger.LogWarning("Deparments must me unique in config please check ID: " + dep.DepartmentID);
                }

            }

            if (needUpdate)
            {
                this.mSrvConfig.DepartmentMappings.Mappings = expandedMappings;
                FileSystemConfigFileManager.Save(DefaultEnvironmentSettingsRootDir, mSrvConfig);
            }

            // The result is true whenever a data layer was present, whether or not anything was
            // saved.
            result = true;
            return result;
        }


        /// <summary>
        /// Handles the upgrade settings if.
        /// </summary>
        /// <returns></returns>
        private bool HandleUpgradeSettingsIF()
        {
            bool result = false;

            if (this.mSrvConfig != null)
            {
                if (!this.mSrvConfig.IsLatest)
                {
                    // A loaded server config that reports it is not the latest version triggers a
                    // full forced reload, on the timer thread under mSYNC.
                    this.InitDefaultIF(true);
                }
            }

            return result;
        }

        private string ReplaceInvalidChars(string filename)
        {
            // Every invalid file name character becomes a split point that is rejoined with an
            // underscore. For example, "A/B" becomes "A_B", and "A//B" becomes "A__B".
            return string.Join("_", filename.Split(Path.GetInvalidFileNameChars()));
        }



        /// <summary>
        /// The DefaultDepartmentConfigRootPath from the server config is preferred and created if
        /// it is missing. If it is empty or fails, the suggested folder passed to Init is returned
        /// instead.
        /// </summary>
        private string TryResolveDepartmentsConfigRootFolder(string suggestedFolderPath)
        {
            string resultPath = null;

            try
            {

                try
                {
                    if (this.mSrvConfig != null &&
                        this.mSrvConfig.DepartmentMappings != null &&
                        !string.IsNullOrEmpty(this.mSrvConfig.DepartmentMappings.DefaultDepartmentConfigRootPath)
                        )
                    {

                        if (!Directory.Exists(this.mSrvConfig.DepartmentMappings.DefaultDepartmentConfigRootPath))
                        {
                            Directory.CreateDirectory(this.mSrvConfig.DepartmentMappings.DefaultDepartmentConfigRootPath);
                        }

                        resultPath = this.mSrvConfig.DepartmentMappings.DefaultDepartmentConfigRootPath;
                    }
                }
                catch (Exception ex)
                {
                    this._Logger.LogError(ex, "DefaultDepartmentConfigRootPath accsess from config failed");
                }

                if (string.IsNullOrEmpty(resultPath))
                {
                    resultPath = suggestedFolderPath;
                }

                _Logger.LogInformation("DepartmentMappingRootFolder: " + resultPath);
            }
            catch (Exception ex)
            {
                _Logger.LogError(ex, "Critical issue");
            }

            return resultPath;
        }

        private void InitDefaultIF(bool reloadConfig = false)
        {
            lock (mSYNC)
            {
                // The non-short-circuit | evaluates both operands. Loading happens when nothing
                // has been loaded yet or when a reload is forced, and mSYNC serializes concurrent
                // reloads.
                if (!this.mServerInitDone | reloadConfig)
                {
                    this.InitInternal(this.DefaultEnvironmentSettingsRootDir);
                }
            }
        }

        /// <summary>
        /// This rebuilds the dictionary from srvConf.json in the given root. The default entry is
        /// added first, followed by each mapping when department mode is on. The watcher is created
        /// on the first pass only. Failures are logged and not rethrown.
        /// </summary>
        private void InitInternal(string rootFolder)
        {
            try
            {
                //Reset department mode enabled settings.
                this.IsDepartmentModeEnabled = false;
                // The current layer instances are kept so that CreateDepartmentEntry can reuse the
                // one with a matching department ID and re-initialize it, instead of resolving a
                // new instance.
                List<IConfigDataLayer> existingMappings = mDepartmentConfigs == null ? new List<IConfigDataLayer>() : new List<IConfigDataLayer>(mDepartmentConfigs?.Select(x => x.Value)); ;

                // The dictionary object itself is kept, so existing references to it stay valid,
                // but it is empty until the entries below are added again. Lookups wait on mSYNC
                // until the reload is complete.
                this.mDepartmentConfigs?.Clear();
                if (!Directory.Exists(rootFolder))
                {
                    Directory.CreateDirectory(rootFolder);
                }
                // The static file manager gets this logger before Load, so errors during loading
                // are written to it.
                FileSystemConfigFileManager.LoggerInstance = this._Logger;
                this.mSrvConfig = FileSystemConfigFileManager.Load<DummyServerConfigFile>(rootFolder);

                // This runs after Load because the override path comes from the freshly loaded
                // server config.
                this.OtherEnvironmentSettingsRootDir = TryResolveDepartmentsConfigRootFolder(this.mOriginalOtherEnvironmentSettingsRootDir);

                //Add the default mapping entry, root folder may be switched by department config files
                DummyDepartmentMapping defaultMapping = new DummyDepartmentMapping()
                {
                    Enabled = true,
                    EnvironmentID = "6f1aaaa9-6b0e-4d6d-89a9-e926a18f2b06_DEFAULT",
                    DepartmentID = this.mSrvConfig.DepartmentMappings.DefaultDepartmentID,
                    DepartmentDisplayName = "Default",
                    ConfigRootPath = rootFolder
                };

                //------------------
                //-- Default Config
                //------------------
                this.CreateDepartmentEntry(existingMappings, defaultMapping, true);

                //------------------
                //-- Department Config
                //------------------
                if (this.mSrvConfig.DepartmentMappings != null &&
                    this.mSrvConfig.DepartmentMappings.DepartmentModeEnabled)
                {
                    foreach (DummyDepartmentMapping departmentMapping in this.mSrvConfig.DepartmentMappings.Mappings)
                    {
                        this.CreateDepartmentEntry(existingMappings, departmentMapping, false);
                    }

                    //Set plugins mode
                    this.IsDepartmentModeEnabled =
                        (this.mDepartmentConfigs != null) && (this.mDepartmentConfigs.Count() > 1);
                }

                // Only the first successful pass creates the watcher. Forced reloads keep the
                // existing one, so handlers are not attached twice.
                if (!mServerInitDone)
                {
                    mServerInitDone = true;
                    //
                    //Just set the watch folder stay active all the time
                    //
                    if (StartupExtensions.GetBehaviorOptions(_SystemConfig).UseUNCFallbackModeForSettingsChange)
                    {
                        this.mServerSettingsChangedWatcher = new UNCFileSystemWatcher(rootFolder, this._Logger);
                    }
                    else
                    {
                        this.mServerSettingsChangedWatcher = new FileSystemWatcher(rootFolder);
                    }

                    // Only srvConf.json directly in the root folder is watched, and only for
                    // write-time or attribute changes.
                    this.mServerSettingsChangedWatcher.NotifyFilter = NotifyFilters.Attributes | NotifyFilters.LastWrite;
                    this.mServerSettingsChangedWatcher.Filter = "srvConf.json";
                    this.mServerSettingsChangedWatcher.IncludeSubdirectories = false;
                    this.mServerSettingsChangedWatcher.EnableRaisingEvents = true;
                    this.mServerSettingsChangedWatcher.Changed += this.On_ServerSettingsChangedWatcher_Changed;
                }
            }
            catch (Exception ex)
            {
                // An exception before the flag is set leaves mServerInitDone false, so the next
                // lazy InitDefaultIF retries the whole load.
                this._Logger.LogError(ex, "[DepartmentsConfigDataLayer] ConfigFile cannot loaded");
            }
        }

        /// <summary>
        /// Disabled or null mappings add nothing. Enabled ones get a layer keyed by department ID,
        /// which is created or reused and then initialized from the mapping.
        /// </summary>
        private void CreateDepartmentEntry(IEnumerable<IConfigDataLayer> existingMappings, DummyDepartmentMapping mapping, bool isDefault)
        {
            //
            //Ensure that the list already exists
            //
            if (this.mDepartmentConfigs == null)
            {
                this.mDepartmentConfigs = new Dictionary<string, IConfigDataLayer>();
            }

            if (mapping != null && mapping.Enabled)
            {
                if (!this.mDepartmentConfigs.ContainsKey(mapping.DepartmentID))
                {
                    //
                    // Make a trick build a dictionary for every department with its own environment sub folder
                    // so I can use the singleton design pattern here
                    //
                    IConfigDataLayer config = existingMappings.Where(x => x.DepartmentID == mapping.DepartmentID).FirstOrDefault();
                    if (config == null)
                    {
                        // A layer is resolved from the service provider only when no previous
                        // instance exists for this department ID. GetRequiredService throws if the
                        // type is not registered.
                        config = this._ServiceProvider.GetRequiredService<EnvironmentConfigLayer>();
                    }
                    this.mDepartmentConfigs.Add(mapping.DepartmentID, config);
                }

                //
                //Load and build mapped objects
                //
                EnvironmentConfigLayer envConfig = this.mDepartmentConfigs[mapping.DepartmentID] as EnvironmentConfigLayer;
                envConfig?.Init(mapping.ConfigRootPath, mapping.EnvironmentID, mapping.DepartmentID, mapping.DepartmentDisplayName, isDefault);
                envConfig?.RegisterSettingsChangedCallback(this.On_EnvironmentConfigChanged);
            }

        }

        private void On_ServerSettingsChangedWatcher_Changed(object sender, FileSystemEventArgs e)
        {
            // Change events are acted on only if the file still exists, has a .json extension and
            // the change type is Changed.
            if (File.Exists(e.FullPath) && Path.GetExtension(e.FullPath) == ".json" && e.ChangeType == WatcherChangeTypes.Changed)
            {
                FileAttributes attr = File.GetAttributes(e.FullPath);
                if ((attr & FileAttributes.Directory) != FileAttributes.Directory)
                {
                    var dateChanged = File.GetLastWriteTime(e.FullPath);

                    // A single save can raise several Changed events. Events that report the same
                    // last write time as the one already handled are skipped.
                    if (dateChanged != this.mLastRead)
                    {
                        // The reload starts one second after the event, so a write that is still
                        // in progress is more likely to be finished when the file is read.
                        Thread.Sleep(1000); //MUST BE SYNC
                        this._Logger.LogInformation("Settings change detected: " + e.Name);

                        //read the new config
                        this.InitDefaultIF(true);

                        //callbacks - inform all subscribers the setting are reloaded -> Call after full init only!
                        lock (mSync)
                        {
                            // A null state tells subscribers that the whole server config was
                            // reloaded rather than one environment. mLastRead is updated only
                            // after all callbacks have run.
                            this.FireSettingsChanged(null);
                            this.mLastRead = dateChanged;
                        }
                    }
                }
            }
        }
        #endregion Server-Functions

        #region ConfigHooks
        /// <summary>
        /// This reads the JSON file, overwrites the top-level configKey with the URL and writes the
        /// file back in JObject's formatting. A missing web root, subfolder or file is only logged
        /// as a warning. Read, parse and write errors are logged as errors.
        /// </summary>
        private void UpdateWebConfigs(string serviceListenURL, string webSubFolder, string configFile, string configKey)
        {
            string targetfile = null;
            try
            {
                string webRoot = Utility.GetWebRootDir();
                if (!string.IsNullOrEmpty(webRoot) && Directory.Exists(webRoot))
                {
                    string webTarget = Path.Combine(webRoot, webSubFolder);
                    if (!string.IsNullOrEmpty(webTarget) && Directory.Exists(webTarget))
                    {
                        targetfile = Path.Combine(webTarget, configFile);

                        if (!string.IsNullOrEmpty(targetfile) && File.Exists(targetfile))
                        {
                            string configJson = File.ReadAllText(targetfile);
                            Newtonsoft.Json.Linq.JObject jsonConfig = Newtonsoft.Json.Linq.JObject.Parse(configJson);
                            jsonConfig[configKey] = serviceListenURL;
                            configJson = jsonConfig.ToString();
                            File.WriteAllText(targetfile, configJson);
                        }
                        else
                        {
                            _Logger.LogWarning("[UpdateWebConfigs] APP-Config missing: " + targetfile);
                        }
                    }
                    else
                    {
                        _Logger.LogWarning("[UpdateWebConfigs] APP-Folder missing: " + webTarget);
                    }
                }
                else
                {
                    _Logger.LogWarning("[UpdateWebConfigs] WEB-RootFolder missing: " + webRoot + " -> " + configFile);
                }
            }
            catch (Exception ex)
            {
                _Logger.LogError(ex, "[UpdateWebConfigs] " + configFile + " cannot be updated. Path: " + targetfile);
            }
        }


        #endregion


        #region Security
        /// <summary>
        /// This loads the server config if needed. It then copies both JWT secrets from its
        /// SecurityOptions into the returned object.
        /// </summary>
        public eTSecurityConfig GetSecurityConfig()
        {
            this.InitDefaultIF(false);

            eTSecurityConfig config = new eTSecurityConfig()
            {
                JWTPublicAPISecret = this.mSrvConfig.SecurityOptions.JWTPublicAPISecret,
                JWTAPISecret = this.mSrvConfig.SecurityOptions.JWTAPISecret
            };
            return config;
        }
        #endregion

        #region Internal External Settings
        public string GetServiceListenURL()
        {
            //
            //Get servies listen URL (http://*host*:*Port*/*Endpoint_Suffix*)
            //
            string url = StartupExtensions.GetServiceListenURL(this._SystemConfig, this._Logger);
            return url;
        }

        /// <summary>
        /// Unlike GetEnvironmentModuleSettings, only the layer with the default environment ID
        /// contributes internal modules here.
        /// </summary>
        public IEnumerable<eTModuleInt> GetInternalModuleSettings()
        {
            this.InitDefaultIF(false);
            //here GetInternalModuleSettings from ENVID_DEFAULT
            IEnumerable<eTModuleInt> internalModules = this.GetDepartmentConfigsSnapshot().
                                                            Where(x => x.Value.EnvironmentID == "6f1aaaa9-6b0e-4d6d-89a9-e926a18f2b06_DEFAULT").
                                                            SelectMany(x => x.Value.GetInternalModuleSettings()).ToList();

            return internalModules;
        }

        /// <summary>
        /// This and the getters below resolve through GetLayerByEnvironmentID, so each throws
        /// eTEnvironmentSessionException when no running layer matches, and then delegates to that
        /// layer.
        /// </summary>
        public eTPatientNotificationOptions GetEnvPatientNotificationOptions(string environmentID)
        {
            IConfigDataLayer layer = this.GetLayerByEnvironmentID(environmentID);
            return layer.GetPatientNotificationOptions();
        }

        public eTFhirConfig GetFhirConfig(string environmentID)
        {
            IConfigDataLayer layer = this.GetLayerByEnvironmentID(environmentID);
            return layer.GetFhirConfig();
        }

        public eTSmartTVConfig GetEnvWaitingRoomConfig(string environmentID)
        {
            IConfigDataLayer layer = this.GetLayerByEnvironmentID(environmentID);
            return layer.GetWaitingRoomConfig();
        }

        public eTUIConfig GetEnvUIConfig(string environmentID)
        {
            IConfigDataLayer layer = this.GetLayerByEnvironmentID(environmentID);
            var uIConfig = layer.GetUIConfig();
            return uIConfig;
        }

        public IEnvironmentIDWebPushService GetPushService(string environmentID)
        {
            IConfigDataLayer layer = this.GetLayerByEnvironmentID(environmentID);
            return layer.GetPushService();
        }

        public eTInternalModuleConfig GetInternalModuleConfig(string environmentID)
        {
            IConfigDataLayer config = this.GetLayerByEnvironmentID(environmentID);
            return config.GetInternalModuleConfig();
        }

        public string GetStorageDirectory(string environmentID, eTTargetDirectory directory)
        {
            IConfigDataLayer config = this.GetLayerByEnvironmentID(environmentID);
            return config.GetStorageDirectory(directory);
        }

        public IEnumerable<eTPhysican> GetEnvPhysicans(string environmentID)
        {
            IConfigDataLayer config = this.GetLayerByEnvironmentID(environmentID);
            return config.GetPhysicansFromConfig();
        }

        public eTCustomerInfo GetEnvCustomerInfo(string environmentID)
        {
            IConfigDataLayer config = this.GetLayerByEnvironmentID(environmentID);
            return config.GetCustomerInfo();
        }

        public string GetStaticConfigTranslation(string environmentID, string langCode, string translationKey)
        {
            IConfigDataLayer config = this.GetLayerByEnvironmentID(environmentID);
            return config.GetStaticConfigTranslation(langCode, translationKey);
        }

        public string GetStaticDefaultLangConfigTranslation(string environmentID, string translationKey)
        {
            IConfigDataLayer config = this.GetLayerByEnvironmentID(environmentID);
            return config.GetStaticDefaultLangConfigTranslation(translationKey);
        }

        /// <summary>
        /// Gets the configuration translation.
        /// </summary>
        /// <param name="langCode">The language code.</param>
        /// <returns></returns>
        public eTLanguageTranslation GetEnvTranslationConfig(string environmentID, string langCode)
        {
            IConfigDataLayer config = this.GetLayerByEnvironmentID(environmentID);
            return config.GetConfigTranslation(langCode);
        }

        /// <summary>
        /// Gets the config smart tv news translation.
        /// </summary>
        /// <param name="environmentID">The environment identifier.</param>
        /// <returns>Translations from the setup or default (en).</returns>
        public eTLanguageTranslation GetWRNewsConfigTranslation(string environmentID)
        {
            IConfigDataLayer config = this.GetLayerByEnvironmentID(environmentID);
            return config.GetWRNewsConfigTranslation();
        }

        public eTUIConfigState GetEnvState(string environmentID)
        {
            IConfigDataLayer config = this.GetLayerByEnvironmentID(environmentID);
            eTUIConfigState state = config.GetState();
            // The layer's state is extended with the server config's LastChange. A change to
            // either file therefore shows up in the returned state.
            state?.AddState(this.mSrvConfig.LastChange);
            return state;
        }

        public void SetEnvStatsPluginState(string environmentID, bool hasStatsPlugins)
        {
            IConfigDataLayer config = this.GetLayerByEnvironmentID(environmentID);
            config.SetStatsPluginState(hasStatsPlugins);
        }

        public IEnumerable<eTNewsEntry> GetEnvPraxisNews(string environmentID, IEnumerable<string> removeTypesFilter = null)
        {
            IConfigDataLayer config = this.GetLayerByEnvironmentID(environmentID);
            return config.GetPraxisNews(removeTypesFilter);
        }

        public IEnumerable<eTNews> GetEnvGlobalNews(string environmentID)
        {
            IConfigDataLayer config = this.GetLayerByEnvironmentID(environmentID);
            return config.GetGlobalNews();
        }

        public IEnumerable<eTEnvironmentRoomEntry> GetEnvRoomsFromConfig(string environmentID, eTRoomScope scope)
        {
            IConfigDataLayer config = this.GetLayerByEnvironmentID(environmentID);
            return config.GetRoomsFromConfig(scope);
        }

        public eTLoginVerificationResult GetEnvIsPatientLoginAllowedBySettings(string environmentID, DateTime? patientLastCardReadDate, DateTime? appointmentStartDate, string examinationID)
        {
            IConfigDataLayer config = this.GetLayerByEnvironmentID(environmentID);
            return config.GetIsPatientLoginAllowedBySettings(patientLastCardReadDate, appointmentStartDate, examinationID);
        }

        public eTFullServerConfig GetFullConfig(string environmentID)
        {
            IConfigDataLayer config = this.GetLayerByEnvironmentID(environmentID);

            eTEnvServerConfig envConfig = config.GetEnvConfig();
            // The server-wide config and this environment's config are merged into one object for
            // the caller.
            eTFullServerConfig cnf = Converter.ToDTO(this.mSrvConfig, envConfig);

            return cnf;
        }

        /// <summary>
        /// The server part is saved first and the environment part second, and both saves always
        /// run. The result is true only if both succeed.
        /// </summary>
        public bool ApplyNewConfig(string environmentID, eTFullServerConfig config)
        {
            IConfigDataLayer layer = this.GetLayerByEnvironmentID(environmentID);

            bool saveSrvResult = FileSystemConfigFileManager.SaveRequestFromAdminTool(this.DefaultEnvironmentSettingsRootDir, Converter.ToIntDTO(config.ServerConfig, this.mSrvConfig));
            bool saveEnvResult = layer.ApplyNewEnvConfig(config.EnvConfig);

            return saveSrvResult && saveEnvResult;
        }

        public void SetEnvFullConfigFromJson(string environmentID, string json)
        {
            IConfigDataLayer layer = this.GetLayerByEnvironmentID(environmentID);

            layer.SetFullConfigFromJson(json);
        }
        #endregion

        #region Resolvers
        /// <summary>
        /// Matching is case-insensitive. If several layers share the ID, the first one is used and
        /// an error is logged.
        /// </summary>
        private IConfigDataLayer GetLayerByDepartmentID(string departmentID)
        {
            IEnumerable<IConfigDataLayer> selection = this.GetDepartmentConfigsSnapshot().Select(x => x.Value).Where(x => string.Equals(x.DepartmentID, departmentID, StringComparison.OrdinalIgnoreCase));
            IConfigDataLayer layer = selection.FirstOrDefault();
            if (selection.Count() > 1)
            {
                _Logger.LogError("DepartmentID: " + departmentID + " is assigend in more than one Environment");
            }

            //Give Chance for pure default mode.
            //There may be no department in dataLayer configuration because not all service start behaviors use an extern dataLayer plugin.
            if (layer == null && this.IsDepartmentModeEnabled == false)
            {
                layer = this.GetDEFAULTLayer();
            }

            if (layer == null)
            {
                throw new eTEnvironmentSessionException("DepartmentLayer: DEPARTMENTID: " + departmentID + " not found or enabled");
            }
            else
            {
                if (this.CheckLayerIsRunning(layer))
                {
                    return layer;
                }
                else
                {
                    throw new eTEnvironmentSessionException("DepartmentLayer: DEPARTMENTID: " + departmentID + " not running");
                }
            }
        }
        /// <summary>
        /// The same rules apply as for department lookup, but the match is on environment ID. For
        /// example, an unknown ID with department mode off returns the default layer, provided it
        /// is running.
        /// </summary>
        private IConfigDataLayer GetLayerByEnvironmentID(string environmentID)
        {
            IEnumerable<IConfigDataLayer> selection = this.GetDepartmentConfigsSnapshot().Select(x => x.Value).Where(x => string.Equals(x.EnvironmentID, environmentID, StringComparison.OrdinalIgnoreCase));
            IConfigDataLayer layer = selection.FirstOrDefault();
            if (selection.Count() > 1)
            {
                _Logger.LogError("EnvironmentID: " + environmentID + " is assigend in more than once");
            }

            //Give Chance for pure default mode.
            //There may be no department in dataLayer configuration because not all service start behaviors use an extern dataLayer plugin.
            if (layer == null && !this.IsDepartmentModeEnabled)
            {
                layer = this.GetDEFAULTLayer();
            }

            if (layer == null)
            {
                throw new eTEnvironmentSessionException("DepartmentLayer: ENVID: " + environmentID + " not found");
            }
            else
            {
                if (this.CheckLayerIsRunning(layer))
                {
                    return layer;
                }
                else
                {
                    throw new eTEnvironmentSessionException("DepartmentLayer: ENVID: " + environmentID + " not running");
                }
            }
        }

        /// <summary>
        /// The copy is taken under mSYNC, so callers can enumerate it without holding the lock. It
        /// waits while a reload is rebuilding the dictionary.
        /// </summary>
        private List<KeyValuePair<string, IConfigDataLayer>> GetDepartmentConfigsSnapshot()
        {
            lock (mSYNC)
            {
                return this.mDepartmentConfigs.ToList();
            }
        }

        private void EnsureLatestVersion(IConfigDataLayer config)
        {
            config.EnsureLatestVersionIf();
        }


        /// <summary>
        /// This matches only an entry whose department ID is "*" and whose environment ID is the
        /// default one. The default entry is found only when DefaultDepartmentID in the server
        /// config is "*".
        /// </summary>
        private IConfigDataLayer GetDEFAULTLayer()
        {
            IConfigDataLayer layer = this.GetDepartmentConfigsSnapshot().Select(x => x.Value).Where(x => x.DepartmentID == "*" && x.EnvironmentID == "6f1aaaa9-6b0e-4d6d-89a9-e926a18f2b06_DEFAULT").FirstOrDefault();

            //Auto apply server-config-init changes to env-config
            this.EnsureLatestVersion(layer);

            return layer;
        }

        /// <summary>
        /// This first lets the layer apply pending config version updates and then reports
        /// IsRunning. The exceptions thrown inside are logged here and never reach the caller,
        /// which only sees false.
        /// </summary>
        private bool CheckLayerIsRunning(IConfigDataLayer layer)
        {
            //This is the central part of hooking into config layers-> Keep an overview
            try
            {
                if (layer != null)
                {
                    //Auto apply server-config-init changes to env-config
                    this.EnsureLatestVersion(layer);

                    if (!layer.IsRunning)
                    {
                        //--------------------------------
                        //-- Warning -> Layer is not valid
                        //--------------------------------
                        throw new eTEnvironmentSessionException("DepartmentLayer: ENVID: " + layer.EnvironmentID + " not running check configs -> use default ENV");
                    }
                }
                else
                {
                    throw new eTEnvironmentSessionException("DepartmentLayer: ENVID: " + layer.EnvironmentID + " not found check configs -> use default ENV");

                }
            }
            catch (Exception ex)
            {
                _Logger.LogError(ex, "Layer has config errors. Check Details");
            }
            return layer?.IsRunning ?? false;
        }
        #endregion
    }

}
