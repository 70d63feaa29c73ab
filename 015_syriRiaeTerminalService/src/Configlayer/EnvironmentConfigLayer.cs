/*
 * Serves one environment's configuration to the rest of the service. The configuration is read
 * from JSON files under a root folder and mapped into DTOs for the UI, waiting room, FHIR
 * templates, patient notifications, rooms, physicians, news and translations. Init stores the
 * identity values and then calls InitDefaultIF, which loads the files into mConfig, builds the
 * merged translation dictionary in mTranslation and starts one file watcher on the root folder.
 * Many getters call InitDefaultIF first, so a layer that was never loaded loads lazily, and then
 * copy fields of mConfig into new objects. A changed .json file triggers a full reload and hands a
 * timestamp state to the registered callback.
 */
using syriRia.eTerminalService.Configlayer.FileSystemConfigs;
using syriRia.eTerminalService.Configlayer.FileSystemConfigs.Files;
using syriRia.eTerminalService.Configlayer.FileSystemConfigs.Model;
using syriRia.eTerminalService.Core.Model;
using syriRia.eTerminalService.Core.Model.News;
using syriRia.eTerminalService.Core.Model.Settings;
using syriRia.eTerminalService.Core.Model.Utils;
using syriRia.eTerminalService.Services.AppInsight;
using syriRia.eTerminalService.Services.AzureWebPushService;
using syriRia.eTerminalService.RestAPI.Controllers;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Configuration;

namespace syriRia.eTerminalService.Configlayer
{
    /// <summary>
    /// Implements IConfigDataLayer for a single environment and department, so each instance holds
    /// exactly one loaded configuration, one watcher and one push service.
    /// </summary>
    public class EnvironmentConfigLayer : IConfigDataLayer
    {
        /// <summary>
        /// Static, so it is shared by every instance: EnsureLatestVersionIf calls from different
        /// environments are serialised against each other, not only within one environment.
        /// </summary>
        private static object mSyncUpdateConfig = new object();
        /// <summary>
        /// Static lock that guards reading the settings-changed callback and updating mLastRead in
        /// the watcher handler, again shared by all instances.
        /// </summary>
        private static object mSync = new object();


        public const string DEFAULT_DEPARTMENT_ID = "*";
        public const string DEFAULT_ENVIRONMENT_ID = "6f1aaaa9-6b0e-4d6d-89a9-e926a18f2b06_DEFAULT";
        /// <summary>
        /// Day-first, dot-separated date and 24-hour time patterns in .NET custom format syntax;
        /// the seconds are left out only in SIMPLE_Time_Format.
        /// </summary>
        public const string DEFAULT_Date_Format = "dd.MM.yyyy";
        public const string DEFAULT_Time_Format = "HH:mm:ss";
        public const string SIMPLE_Time_Format = "HH:mm";
        public const string DEFAULT_DateTime_Format = "dd.MM.yyyy HH:mm:ss";

        private readonly ILogger<EnvironmentConfigLayer> _Logger;
        private readonly IConfiguration _SystemConfig;
        private readonly SQL.IStateDBServiceAdhoc _StateDBService;
        private readonly SQL.IStateDBServiceTranslations _TranslationDBService;
        private readonly IDynamicService _DynService;
        private readonly IMDTelemetryExtender _TelemetryExtender;

        /// <summary>
        /// Backing field for IsRunning; InitInternal sets it true only after a complete successful
        /// load.
        /// </summary>
        private bool mIsRunning;
        private bool mIsDefaultEnvironment;
        private string mConfigRootPath;
        private string mEnvironmentID;
        private string mDepartmentID;
        private string mDepartmentDisplayName;
        private readonly AzureWebPushService mEnvPushService;
        /// <summary>
        /// Set by the first InitDefaultIF call whether or not that load succeeded. After that,
        /// InitDefaultIF loads again only when a reload is requested, and no second watcher is ever
        /// created.
        /// </summary>
        private bool mInitDone;
        private FileSystemWatcher mSettingsChangedWatcher;
        /// <summary>
        /// The whole loaded environment configuration. It is null until the first successful load
        /// and keeps its previous value when a reload fails.
        /// </summary>
        private DummyEnvironmentConfigFile mConfig;
        /// <summary>
        /// Language code mapped to a key-to-text dictionary. It is rebuilt from every configuration
        /// part on each successful load.
        /// </summary>
        private Dictionary<string, Dictionary<string, string>> mTranslation;
        /// <summary>
        /// Last write time of the file whose change event was last passed to the callback. The
        /// watcher handler uses it to skip repeated events for the same write.
        /// </summary>
        private DateTime mLastRead = DateTime.MinValue;
        /// <summary>
        /// At most one callback is held. It receives the config state after a file-triggered
        /// reload.
        /// </summary>
        private Action<eTUIConfigState> mPluginSettingsChangedCallback;

        /// <summary>
        /// Cached result of SetStatsPluginState. GetUIConfig reads it instead of recomputing the
        /// flag.
        /// </summary>
        private bool mLastState_ShowCustomerFeedbackPage;
        private bool mLastState_HasStatsPlugins;

        /// <summary>
        /// The push service is not injected. It is built from the app-wide service provider through
        /// ActivatorUtilities, which resolves its constructor arguments, so every layer owns its
        /// own AzureWebPushService instance.
        /// </summary>
        public EnvironmentConfigLayer(ILogger<EnvironmentConfigLayer> logger, IDynamicService dynamicService, IConfiguration systemConfig, SQL.IStateDBServiceAdhoc stateDBService, SQL.IStateDBServiceTranslations translationService, IMDTelemetryExtender telemetryExtender)
        {
            _Logger = logger;
            _SystemConfig = systemConfig;
            _StateDBService = stateDBService;
            _TranslationDBService = translationService;
            _DynService = dynamicService;
            _TelemetryExtender = telemetryExtender;


            mEnvPushService = ActivatorUtilities.CreateInstance<AzureWebPushService>(AppContextService._ServiceProvider);
        }



        #region IConfigDataLayer

        public bool IsRunning
        {
            get => mIsRunning; private set => mIsRunning = value;
        }

        public bool IsDefaultEnvironment
        {
            get => mIsDefaultEnvironment; private set => mIsDefaultEnvironment = value;
        }

        public string ConfigRootPath
        {
            get => mConfigRootPath; private set => mConfigRootPath = value;
        }
        public string EnvironmentID
        {
            get => mEnvironmentID; private set => mEnvironmentID = value;
        }
        public string DepartmentID
        {
            get => mDepartmentID; private set => mDepartmentID = value;
        }
        public string DepartmentDisplayName
        {
            get => mDepartmentDisplayName; private set => mDepartmentDisplayName = value;
        }


        /// <summary>
        /// Acts only when at least one argument differs from the stored values, so calling it again
        /// with the same values does nothing. The loading step inside InitDefaultIF runs only while
        /// mInitDone is false. A later call with a different root folder therefore stores the new
        /// path but does not load from it or move the watcher.
        /// </summary>
        public void Init(string settingsRootDir, string environmentID, string departmentID, string departmentDisplayName, bool isDefaultEnvironment)
        {
            if (settingsRootDir != ConfigRootPath
                || environmentID != EnvironmentID
                || departmentID != DepartmentID
                || departmentDisplayName != DepartmentDisplayName
                || isDefaultEnvironment != IsDefaultEnvironment)
            {
                IsDefaultEnvironment = isDefaultEnvironment;
                EnvironmentID = environmentID;
                DepartmentID = departmentID;
                DepartmentDisplayName = departmentDisplayName;
                ConfigRootPath = settingsRootDir;

                // The order matters: the configuration has to be loaded before InitPushService,
                // because that method reads customer info and module config out of mConfig.
                InitDefaultIF();
                InitPushService();
                // Registers the push service under a key of the form "department:environment". The
                // returned task is only kept in a local variable.
                var dynAdd = _DynService.AddAsync(mEnvPushService, DepartmentID + ":" + EnvironmentID);
                // fire and forget
            }
        }

        /// <summary>
        /// Passes the department, the customer info and the module config's MedicalPracticeGUID to
        /// the push service. GetCustomerInfo dereferences mConfig, so this needs a loaded
        /// configuration.
        /// </summary>
        private void InitPushService()
        {
            eTCustomerInfo customerInfo = GetCustomerInfo();
            eTInternalModuleConfig internalConfig = GetInternalModuleConfig();
            mEnvPushService.Init(DepartmentID, customerInfo, internalConfig.MedicalPracticeGUID);
        }

        /// <summary>
        /// The first call always loads, even when it fails, and then marks init as done. Later
        /// calls load only when reloadConfig is true, which the watcher handler and
        /// EnsureLatestVersionIf pass. The watcher is created only in the first call.
        /// </summary>
        private void InitDefaultIF(bool reloadConfig = false)
        {
            if (!mInitDone || reloadConfig)
            {
                InitInternal(ConfigRootPath);
            }

            if (!mInitDone)
            {
                mInitDone = true;
                // A behaviour option chooses between the UNC fallback watcher and the framework
                // FileSystemWatcher. Only the fallback watcher gets FireEventOnlyForFirstMatch
                // set.
                if (_SystemConfig.GetBehaviorOptions().UseUNCFallbackModeForSettingsChange)
                {
                    mSettingsChangedWatcher = new FileSystemConfigs.UNCFileSystemWatcher(ConfigRootPath, _Logger)
                    {
                        FireEventOnlyForFirstMatch = true
                    };
                }
                else
                {
                    mSettingsChangedWatcher = new System.IO.FileSystemWatcher(ConfigRootPath);
                }
                // Only attribute and last-write changes to *.json files are reported, including
                // those in subfolders. Change events are subscribed before raising is enabled, so
                // no event is missed between the two steps.
                mSettingsChangedWatcher.NotifyFilter = NotifyFilters.Attributes | NotifyFilters.LastWrite;
                mSettingsChangedWatcher.IncludeSubdirectories = true;
                mSettingsChangedWatcher.Filter = "*.json";
                mSettingsChangedWatcher.Changed += On_SettingsChangedWatcher_Changed;
                mSettingsChangedWatcher.EnableRaisingEvents = true;
            }
        }

        /// <summary>
        /// IsRunning keeps its value while the files load, so lookups made during a reload still
        /// find the layer. It is set true only when every step succeeds; a failed load sets it false
        /// and leaves the previous mConfig and mTranslation in place, or null on the first load.
        /// </summary>
        private void InitInternal(string rootFolder)
        {
            try
            {
                // Creates a missing root folder so that the loader and the watcher created
                // afterwards both have a directory to work on.
                if (!Directory.Exists(rootFolder))
                {
                    Directory.CreateDirectory(rootFolder);
                }

                // The loader's logger is static and is assigned before every load. The last layer
                // to load therefore decides which logger the loader writes to.
                FileSystemConfigFileManager.LoggerInstance = _Logger;
                mConfig = FileSystemConfigFileManager.LoadEnvironmentConfig(rootFolder);

                // Rebuilds mTranslation from the newly loaded parts. Until this runs, translations
                // still belong to the previous configuration.
                UpdateConfigWithDynamicData();

                // Applies the last known stats-plugin flag again, so the feedback-page flag
                // follows a changed ShowUserStatsPageIfAvailable without waiting for a new
                // SetStatsPluginState call.
                SetStatsPluginState(mLastState_HasStatsPlugins);

                var moduleConfig = GetInternalModuleConfig();
                // Registers the medical practice id as a fixed telemetry value for this
                // environment, using "-notset-" when the config has none.
                _TelemetryExtender.RegisterStaticTelemetryEnvironmentValue(EnvironmentID, "MedicalPracticeId", moduleConfig.MedicalPracticeID ?? "-notset-");
                IsRunning = true;
            }
            catch (Exception ex)
            {
                IsRunning = false;
                _Logger.LogError(ex, "[EnvironmentConfigLayer] ConfigFile cannot loaded");
            }
        }

        /// <summary>
        /// Holds only one callback: a new one replaces the old, and null removes it. The assignment
        /// here is not made under mSync, which is the lock the watcher handler takes before reading
        /// the callback.
        /// </summary>
        public void RegisterSettingsChangedCallback(Action<eTUIConfigState> callback)
        {
            if (mPluginSettingsChangedCallback != callback)
            {
                mPluginSettingsChangedCallback = callback;
            }
        }

        /// <summary>
        /// Returns an empty list when loading failed. Otherwise each configured internal module
        /// string is parsed with Guid.Parse. The Select is lazy, so a string that is not a GUID
        /// throws FormatException while the caller enumerates, not inside this method.
        /// </summary>
        public IEnumerable<eTModuleInt> GetInternalModuleSettings()
        {
            //workaround to be sure that we are ready, even when we had a problem initial loading the configs, or the root directory does not exists => take default id's
            InitDefaultIF();

            if (!IsRunning)
            {
                return new List<eTModuleInt>();
            }

            var pConfig = mConfig.PluginConfig;
            return pConfig.InternalModules.Select(x => new eTModuleInt()
            {
                EnvironmentID = EnvironmentID,
                EnvironmentSettingsRootDir = ConfigRootPath,
                Key = Guid.Parse(x)
            });
        }

        public eTUIConfigState GetState()
        {
            // A state requested directly always has ForceReload false. Only file changes under a
            // subfolder produce true.
            return GetStateInternal(false);
        }

        /// <summary>
        /// Does not call InitDefaultIF. The null-conditional chain makes MedicalPracticeID null
        /// when mConfig or any part of it is missing, and InitInternal then shows that as
        /// "-notset-".
        /// </summary>
        public eTInternalModuleConfig GetInternalModuleConfig()
        {
            return new eTInternalModuleConfig()
            {
                MedicalPracticeID = mConfig?.PluginConfig?.InternalModulesConfig?.MedicalPracticeId,
            };
        }

        public IEnvironmentIDWebPushService GetPushService()
        {
            return mEnvPushService;
        }

        /// <summary>
        /// Status starts at Valid and is changed by two checks in turn: the check-in time window,
        /// then the card quarter. When the card check fails it overwrites whatever the time check
        /// decided.
        /// </summary>
        public eTLoginVerificationResult GetIsPatientLoginAllowedBySettings(DateTime? patientLastCardReadDate, DateTime? appointmentStartDate, string examinationID)
        {
            var result = new eTLoginVerificationResult()
            {
                EnvironmentID = EnvironmentID
            };

            //default when not set....
            var defaultEarliest = mConfig.PluginConfig.CheckinTimeMappings.DefaultNotBeforeThanPatientCheckinTime;
            // These defaults are TimeSpan offsets: Earliest is appointment minus the "not before"
            // offset, and Latest is appointment plus the "not later" offset.
            var defaultLatest = mConfig.PluginConfig.CheckinTimeMappings.DefaultNotLaterThanPatientCheckinTime;

            //specific exam offset....
            var examData = mConfig.PluginConfig.CheckinTimeMappings?.Mappings?.Where(x => x.ExaminationID == examinationID)?.FirstOrDefault();

            if (examData != null)
            {
                defaultEarliest = examData.NotBeforeThanPatientCheckinTime;
                defaultLatest = examData.NotLaterThanPatientCheckinTime;
            }

            result.Status = eTLoginVerificationStatus.Valid;

            // Without an appointment date no window is computed: Earliest and Latest stay unset
            // and the time check leaves Status at Valid. Example: appointment 10:00, not-before 30
            // min, not-later 15 min gives a window from 09:30 to 10:15. At 09:20 the status is
            // Error_ToEarly, and at 10:20 it is Error_ToLate.
            if (appointmentStartDate.HasValue)
            {
                result.Earliest = appointmentStartDate.Value - defaultEarliest;     //minus
                result.Latest = appointmentStartDate.Value + defaultLatest; //plus

                var now = DateTime.Now;
                var defaultOffset = result.Earliest.Value;
                var examOffset = result.Latest.Value;

                // Both bounds are exclusive. When now equals Earliest or Latest exactly, none of
                // the three branches matches and Status stays Valid.
                if (now.Ticks > defaultOffset.Ticks && now.Ticks < examOffset.Ticks)
                {
                    result.Status = eTLoginVerificationStatus.Valid;
                }
                else if (now.Ticks < defaultOffset.Ticks)
                {
                    result.Status = eTLoginVerificationStatus.Error_ToEarly;
                }
                else if (now.Ticks > examOffset.Ticks)
                {
                    result.Status = eTLoginVerificationStatus.Error_ToLate;
                }
            }

            if (patientLastCardReadDate.HasValue)
            {
                // IsSameQuartal compares the last card read with the current moment. The result
                // only matters when BlockLoginWhenPatientCardExpired is enabled.
                var isValidInQuartal = patientLastCardReadDate.IsSameQuartal(DateTime.Now);
                if (mConfig.PluginConfig.BlockLoginWhenPatientCardExpired && !isValidInQuartal)
                {
                    result.Status = eTLoginVerificationStatus.Error_AppointmentOutOfQuartal;
                }
            }

            return result;
        }

        /// <summary>
        /// Relative file paths are turned into absolute paths by ConvertToAbsolutePathIf, while
        /// URLs come from the image and media controllers for this environment. Each flag URL is
        /// built by putting the language code into the controller's template with string.Format.
        /// SupportedLanguages is a lazy Select over the configured languages.
        /// </summary>
        public eTCustomerInfo GetCustomerInfo()
        {
            InitDefaultIF();
            var plugin = mConfig.PluginConfig.UIWaitingRoomOptions;
            var uiOptions = mConfig.ClientConfig.UIOptions;
            var conf = mConfig.ClientConfig;

            var customerInfo = new eTCustomerInfo()
            {
                EnvironmentID = EnvironmentID,
                CustomerName = uiOptions.CustomerName,
                CustomerLogoFilePath = Utility.ConvertToAbsolutePathIf(uiOptions.CustomerLogoFilePath),
                CustomerLogoURL = ImageCenterController.GetCustomerLogoURL(EnvironmentID),
                PatientCallAudioFilePath = Utility.ConvertToAbsolutePathIf(plugin.CustomerPatientCallAudioFilePath),
                PatientCallAudioURL = MediaCenterController.GetRelativPatientCallAudio(EnvironmentID),
                SupportedLanguages = conf.AllowedLanguages.Select(x => new eTLanguage()
                {
                    IsDefault = x.IsDefault,
                    LanguageCode = x.LanguageCode,
                    TranslationKey = x.TranslationKey,
                    LogoFilePath = Utility.ConvertToAbsolutePathIf(x.FlagFilePath),
                    LogoURl = string.Format(ImageCenterController.GetFlagURLTemplate(EnvironmentID), x.LanguageCode)
                })
            };

            return customerInfo;
        }

        /// <summary>
        /// Stores the raw flag so that InitInternal can apply it again after a reload. The feedback
        /// page shows only when stats plugins exist and the config allows the stats page. mConfig
        /// has to be loaded before this is called.
        /// </summary>
        public void SetStatsPluginState(bool hasStatsPlugins)
        {
            var pluginOptions = mConfig.PluginConfig;
            mLastState_HasStatsPlugins = hasStatsPlugins;
            mLastState_ShowCustomerFeedbackPage = hasStatsPlugins && pluginOptions.ShowUserStatsPageIfAvailable;
        }

        /// <summary>
        /// Copies the waiting-room options one field at a time. GreetingOptions stays a lazy
        /// projection of the configured entries.
        /// </summary>
        public eTSmartTVConfig GetWaitingRoomConfig()
        {
            InitDefaultIF();
            var plugin = mConfig.PluginConfig.UIWaitingRoomOptions;

            var smartTVConfig = new eTSmartTVConfig()
            {
                EnvironmentID = EnvironmentID,
                DefaultNewsLanguage = plugin.DefaultNewsLanguage,
                LeftPanel_FontSizeModifier = plugin.LeftPanel_FontSizeModifier,
                RightPanel_FontSizeModifier = plugin.RightPanel_FontSizeModifier,
                UpdateNewsSourceTime = plugin.UpdateNewsSourceTime,
                DisplayNewsBeforeSwitch = plugin.DisplayNewsBeforeSwitch,
                DisplayPatientBeforeMove = plugin.DisplayPatientBeforeMove,
                DisplayWaitingRoomEntryBeforeRemove = plugin.DisplayWaitingRoomEntryBeforeRemove,
                MaxMediaDisplayEntryBeforeAutoReset = plugin.MaxMediaDisplayEntryBeforeAutoReset,
                PatientRenderMode = plugin.PatientRenderMode,
                AllowedNewsProviders = plugin.AllowedNewsProviders,
                WaitingRoomExaminationIDFilter = plugin.AllowedWaitingRoomExaminationIDFilter,
                AllowedWaitingRoomPhysicanIDFilter = plugin.AllowedWaitingRoomPhysicanIDFilter,
                GreetingOptions = plugin.GreetingOptions.Select(x => new eTGreetingsOption()
                {
                    UntilTime = x.UntilTime,
                    TranslationKey = x.TranslationKey
                })
            };

            // Set after the object is built because the greeting key is chosen from the
            // GreetingOptions just projected, based on the current time of day.
            smartTVConfig.CurrentGreetingOptionsTranslationKey = GetCurrentGreetingsTranslationKey(smartTVConfig);

            return smartTVConfig;
        }

        /// <summary>
        /// The template type depends only on the file extension, compared case-insensitively: .pdf
        /// gives PrettyPDF, .xml gives Xml, and anything else gives SimpleText.
        /// </summary>
        public eTFhirConfig GetFhirConfig()
        {
            InitDefaultIF();
            var config = mConfig.FhirConfig;

            Func<string, eTFormTemplateTypeEnum> getTemplateType = (path) =>
            {
                var ext = System.IO.Path.GetExtension(path);
                if (ext.ToLower() == ".pdf") return eTFormTemplateTypeEnum.PrettyPDF;
                if (ext.ToLower() == ".xml") return eTFormTemplateTypeEnum.Xml;
                return eTFormTemplateTypeEnum.SimpleText;
            };

            var fhirConfig = new eTFhirConfig()
            {
                Templates = config.Templates.Select(x => new eTFhirFileTemplate()
                {
                    TemplateDocumentId = config.Templates.IndexOf(x) + 1,
                    Description = x.Description,
                    FileName = System.IO.Path.GetFileNameWithoutExtension(Utility.ConvertToAbsolutePathIf(x.TemplateFilePath)),
                    TemplateFilePath = Utility.ConvertToAbsolutePathIf(x.TemplateFilePath),
                    FormTemplateType = getTemplateType(x.TemplateFilePath)
                }).ToList(),
            };

            return fhirConfig;
        }

        /// <summary>
        /// Mail options that are missing fall back to HTML content, login code generation on and a
        /// 150 by 150 login code. Each examination mapping gets the same defaults for its own
        /// missing values.
        /// </summary>
        public eTPatientNotificationOptions GetPatientNotificationOptions()
        {
            InitDefaultIF();
            var plugin = mConfig.ApiConfig.PatientNotificationOptions;
            var defaultMailOptions = plugin?.DefaultMailOptions;
            var templateFilePath = Utility.ConvertToAbsolutePathIf(defaultMailOptions?.MailContentTemplateFilePath);

            var settings = new eTPatientNotificationOptions()
            {
                DefaultSendTarget = plugin.DefaultSendTarget,
                DefaultSendNotificationsWhenStartingInNext = plugin.DefaultSendNotificationsWhenStartingInNext,
                DefaultMailOptions = new eTMailConfigOptions()
                {
                    MailContentIsHTML = defaultMailOptions?.MailContentIsHTML ?? true,
                    TryGenerateLoginCode = defaultMailOptions?.TryGenerateLoginCode ?? true,
                    LoginCodeHeight = defaultMailOptions?.LoginCodeHeight ?? 150,
                    LoginCodeWidth = defaultMailOptions?.LoginCodeWidth ?? 150,
                    MailContentTemplateFilePath = templateFilePath,
                    MailSubjectTranslationKey = defaultMailOptions?.MailSubjectTranslationKey,
                    MailNeedPVSCardTranslationKey = defaultMailOptions?.MailNeedPVSCardTranslationKey,
                },
                Mappings = plugin.Mappings.Select(x => new eTPatientNotificationMapping()
                {
                    ExaminationID = x.ExaminationID,
                    SendTarget = x.SendTarget,
                    SendNotificationsWhenStartingInNext = x.SendNotificationsWhenStartingInNext,
                    MailOptions = new eTMailConfigOptions()
                    {
                        MailContentIsHTML = x?.MailOptions?.MailContentIsHTML ?? true,
                        TryGenerateLoginCode = x?.MailOptions?.TryGenerateLoginCode ?? true,
                        LoginCodeHeight = x?.MailOptions?.LoginCodeHeight ?? 150,
                        LoginCodeWidth = x?.MailOptions?.LoginCodeWidth ?? 150,
                        MailContentTemplateFilePath = Utility.ConvertToAbsolutePathIf(x?.MailOptions?.MailContentTemplateFilePath),
                        MailSubjectTranslationKey = x?.MailOptions?.MailSubjectTranslationKey,
                        MailNeedPVSCardTranslationKey = x?.MailOptions?.MailNeedPVSCardTranslationKey,
                    },
                }).ToList()
            };

            return settings;
        }

        /// <summary>
        /// ConfigRoot returns the root as it is, and AutoMapPhysicianRootFolder may return a folder
        /// set in the config. Every other value uses the enum member's name as a subfolder of the
        /// root and creates it if needed.
        /// </summary>
        public string GetStorageDirectory(eTTargetDirectory directory)
        {
            switch (directory)
            {
                case eTTargetDirectory.ConfigRoot:
                    return ConfigRootPath;

                case eTTargetDirectory.AutoMapPhysicianRootFolder:
                    return GetAutoMapPhysicianRootFolder();

                default:
                    return GetEnvRootSubFolder(directory.ToString());
            }
        }

        #endregion

        #region Helper

        /// <summary>
        /// Loads on demand and then combines client, plugin, DSGVO and waiting-room settings with
        /// live adhoc counts into one UI configuration.
        /// </summary>
        public eTUIConfig GetUIConfig()
        {
            // default init
            InitDefaultIF();
            var uiOptions = mConfig.ClientConfig.UIOptions;
            var pluginConfig = mConfig.PluginConfig;
            var dsgvoConfig = mConfig.DSGVOConfig;
            // Called only to reuse the greeting key that is chosen for the current time of day.
            var wrConfig = GetWaitingRoomConfig();

            var externalAppointmentiFrameShowOptions = eTExternalAppointmentiFrameShowOptions.None;
            // This can create the PhysicianImages folder under the root as a side effect when no
            // folder is configured.
            var autoMapPhysicianRootFolder = GetAutoMapPhysicianRootFolder();

            // Both flags give the combined option, one flag gives that screen alone, and neither
            // flag leaves None.
            if (pluginConfig.ExternalAppointmentiFrameShowOnHomeScreen && pluginConfig.ExternalAppointmentiFrameShowOnNextAppointmentScreen)
                externalAppointmentiFrameShowOptions = eTExternalAppointmentiFrameShowOptions.ShowOnHomeScreenANDShowOnNextAppointmentScreen;
            else if (pluginConfig.ExternalAppointmentiFrameShowOnHomeScreen)
                externalAppointmentiFrameShowOptions = eTExternalAppointmentiFrameShowOptions.ShowOnHomeScreen;
            else if (pluginConfig.ExternalAppointmentiFrameShowOnNextAppointmentScreen)
                externalAppointmentiFrameShowOptions = eTExternalAppointmentiFrameShowOptions.ShowOnNextAppointmentScreen;

            // True when at least one message option has a non-empty identifier. A missing list
            // makes the comparison null > 0, which is false.
            bool hasMessageFeedbackStat = pluginConfig.MessageSendOptions?.Where(x => !string.IsNullOrEmpty(x.MessageIdentifier))?.Count() > 0;

            // Priority is BirthOnly, then the single box, then the multi box. When no flag is set
            // the input type stays SingleTextBox.
            var initialsInputType = eTInitialsControlType.SingleTextBox;
            if (pluginConfig.LoginConfig.InitialsConfig.UsesBirthOnly)
            {
                initialsInputType = eTInitialsControlType.BirthOnly;
            }
            else if (pluginConfig.LoginConfig.InitialsConfig.UseInitialsLoginSingleBox)
            {
                initialsInputType = eTInitialsControlType.SingleTextBox;
            }
            else if (pluginConfig.LoginConfig.InitialsConfig.UseInitialsLoginMultiBox)
            {
                initialsInputType = eTInitialsControlType.MultiTextBox;
            }
            var initialConfig = new eTInitialsBaseConfig
            {
                AllowedInitialsRegex = pluginConfig.LoginConfig.InitialsConfig.AllowedInitialsRegex,
                SupportedInitialsCount = pluginConfig.LoginConfig.InitialsConfig.SupportedInitialsCount,
                InitialsHeaderTranslationKey = pluginConfig.LoginConfig.InitialsConfig.InitialsHelpHeaderTranslationKey,
                BirthPickerDefaultDate = pluginConfig.LoginConfig.InitialsConfig.BirthPickerDefaultDate,
                LoginUsesBirthOnly = pluginConfig.LoginConfig.InitialsConfig.UsesBirthOnly,
                Examples = pluginConfig.LoginConfig.InitialsConfig.Examples,
            };

            // The user message limit becomes 0 unless a message option has an identifier. The
            // adhoc page shows only when MaxAdhocAppointmentsPerDay is above zero, with null
            // counting as zero. The current adhoc count is queried from the state database for
            // today on every call. The support lines carry the environment, department id and
            // department name.
            var uiConfig = new eTUIConfig()
            {
                EnvironmentID = EnvironmentID,
                EnableNewsTicker = uiOptions.ShowFooterNewsBar,
                ShowCustomerFeedbackPage = mLastState_ShowCustomerFeedbackPage,
                ShowUserStatsPageIfAvailable = pluginConfig.ShowUserStatsPageIfAvailable,
                ShowPatientCardInformation = pluginConfig.ShowPatientCardExpiredInformation,
                ShowPatientCardExpiredAnimation = pluginConfig.ShowPatientCardExpiredAnimation,
                PatientCardInformationTranslationKey = pluginConfig.PatientCardExpiredInformationTranslationKey,
                CustomerQuestionOptions = pluginConfig.MessageSendOptions.Select(x => new eTCustomerQuestionOption()
                {
                    TranslationKey = x.TranslationKey,
                    MessageIdentifier = x.MessageIdentifier
                }),
                DefaultErrorMessageHeaderTranslationKey = uiOptions.ErrorHandling.DefaultErrorMessageHeaderTranslationKey,
                DefaultErrorMessageTranslationKey = uiOptions.ErrorHandling.DefaultErrorMessageTranslationKey,
                ShowAdhocCreatePageWhenNoResult = uiOptions.ErrorHandling.ShowAdhocCreatePageWhenNoResult,
                ShowAdhocCreatePageWhenNotUniqueResult = uiOptions.ErrorHandling.ShowAdhocCreatePageWhenNotUniqueResult,
                RoundAppointmentTimeToFull5Mins = uiOptions.RoundAppointmentTimeToFull5Mins,
                UseLargeFontAsDefault = uiOptions.UseLargeFontAsDefault,
                HideSexForAdhocAppointment = uiOptions.HideSexForAdhocAppointment,
                PatientCheckinTimeHeaderTranslationKey = pluginConfig.PatientCheckinTimeHeaderTranslationKey,
                PatientCheckinTimeNotBeforeMessageTranslationKey = pluginConfig.PatientCheckinTimeNotBeforeMessageTranslationKey,
                PatientCheckinTimeNotLaterMessageTranslationKey = pluginConfig.PatientCheckinTimeNotLaterMessageTranslationKey,
                BlockLoginWhenPatientCardExpiredTranslationKey = pluginConfig.BlockLoginWhenPatientCardExpiredTranslationKey,
                ExternalAppointmentiFrameURL = pluginConfig.ExternalAppointmentiFrameURL,
                ExternalAppointmentiFrameShowOptions = externalAppointmentiFrameShowOptions,
                OpenExternalAppointmentiFrameShowOnHomeScreenAsTab = pluginConfig.OpenExternalAppointmentiFrameShowOnHomeScreenAsTab,
                UpdateRoomTranslationSourceTime = pluginConfig.UpdateRoomTranslationSourceTime,
                MaxInfoMessageLenght = pluginConfig.MaxInfoMessageLenght,
                MaxInfoMessageLengthInfoTranslationKey = pluginConfig.MaxInfoMessageLengthInfoTranslationKey,
                PatientAPIRequestAction_AlternativeSendDirection_Reception_HeaderTranslationKey = pluginConfig.PatientAPIRequestAction_AlternativeSendDirection_Reception_HeaderTranslationKey,
                PatientAPIRequestAction_AlternativeSendDirection_Reception_MessageTranslationKey = pluginConfig.PatientAPIRequestAction_AlternativeSendDirection_Reception_MessageTranslationKey,
                CurrentGreetingOptionsTranslationKey = wrConfig.CurrentGreetingOptionsTranslationKey,
                PhysiciansUIConfig = new eTPhysiciansUIConfig()
                {
                    OverwriteAllMissingMappingsWithDefault = pluginConfig.PhysiciansConfig.OverwriteAllMissingMappingsWithDefault,
                    GeneratePhysicianImageIfNotSet = pluginConfig.PhysiciansConfig.GeneratePhysicianImageIfNotSet,
                    AutoMapPhysicianRootFolder = autoMapPhysicianRootFolder,
                    ShouldTryAutoMapPhysicianImagesIfNotSet = pluginConfig.PhysiciansConfig.ShouldTryAutoMapPhysicianImagesIfNotSet,
                },
                MessageFeedbackConfig = new eTUIMessageFeedbackConfig()
                {
                    HeaderSuccessTranslationKey = uiOptions.MessageSendFeedback.HeaderSuccessTranslationKey,
                    InfoSuccessTranslationKey = uiOptions.MessageSendFeedback.InfoSuccessTranslationKey,
                    HeaderFailedTranslationKey = uiOptions.MessageSendFeedback.HeaderFailedTranslationKey,
                    InfoFailedTranslationKey = uiOptions.MessageSendFeedback.InfoFailedTranslationKey,
                },
                AdhocAppointmentFeedbackConfig = new eTUIAdhocMessageFeedbackConfig()
                {
                    HeaderSuccessTranslationKey = uiOptions.AdhocAppointmentFeedback.HeaderSuccessTranslationKey,
                    InfoSuccessTranslationKey = uiOptions.AdhocAppointmentFeedback.InfoSuccessTranslationKey,
                    HeaderFailedByListFullTranslationKey = uiOptions.AdhocAppointmentFeedback.HeaderFailedByListFullTranslationKey,
                    InfoFailedByListFullTranslationKey = uiOptions.AdhocAppointmentFeedback.InfoFailedByListFullTranslationKey,
                    HeaderFailedByErrorTranslationKey = uiOptions.AdhocAppointmentFeedback.HeaderFailedByErrorTranslationKey,
                    InfoFailedByErrorTranslationKey = uiOptions.AdhocAppointmentFeedback.InfoFailedByErrorTranslationKey
                },
                MaxAllowedUserInfoMessagesPerPatientSession = hasMessageFeedbackStat ? uiOptions.MaxUserMessagesPerSession : 0,
                ShowAppointmentNote = uiOptions.ShowAppointmentNote,
                ShowNewsTab = uiOptions.ShowNewsTab,
                ShowCreateAdhocAppointmentPage = (pluginConfig.MaxAdhocAppointmentsPerDay ?? 0) > 0,
                AdhocStatus = new eTAdhocCreateState()
                {
                    MaxAdhocAppointmentsPerDay = pluginConfig.MaxAdhocAppointmentsPerDay,
                    CurrentAdhocAppointmentsPerDay = _StateDBService.GetCurrentAdhocAppointmentsPerDay(EnvironmentID, DateTime.Now)
                },
                LoginConfig = new eTLoginConfig()
                {
                    AllowInitialsMode = pluginConfig.LoginConfig.AllowInitialsMode,
                    AllowQRCodeMode = pluginConfig.LoginConfig.AllowQRCodeMode,
                    AllowExternalCardReaderMode = pluginConfig.LoginConfig.AllowExternalCardReaderMode,
                    QRCodeConfig = new eTQRCodeConfig()
                    {
                        DecodeByPlugin = pluginConfig.LoginConfig.QRCodeConfig.DecodeByPlugin,
                    },

                    InitialsConfig = new eTInitialsConfig()
                    {
                        InputType = initialsInputType,
                        InputTypeSpecificConfig = initialConfig
                    }
                },
                DSGVOUIConfig = new eTDSGVOUIConfig
                {
                    DisplayDSGVO_Client = dsgvoConfig.DisplayDSGVO_Client,
                    OpenDSGVOInExtraTab = dsgvoConfig.OpenDSGVOInExtraTab,
                    HyperlinkTranslationKey = dsgvoConfig.HyperlinkTranslationKey,
                    DSGVOMarkdownText = dsgvoConfig.DSGVOMarkdownText,
                    ExternalDSGVOPDFiFrameURL = dsgvoConfig.ExternalDSGVOPDFiFrameURL
                },
                ExtendedSupportInfoLines = new List<string>()
                {
                    "--Environment--",
                    "ID: " + EnvironmentID,
                    "DepartmentID: " + DepartmentID,
                    "Department: " + DepartmentDisplayName,
                }
            };

            return uiConfig;
        }

        /// <summary>
        /// The default language is the first allowed language flagged IsDefault. If none is
        /// flagged, the code is null, GetConfigTranslation returns an empty dictionary and the
        /// result is null.
        /// </summary>
        public string GetStaticDefaultLangConfigTranslation(string translationKey)
        {
            string defLang = mConfig.ClientConfig.AllowedLanguages
                    .Where(x => x.IsDefault)
                    .Select(x => x.LanguageCode)
                    .FirstOrDefault();

            var value = GetStaticConfigTranslation(defLang, translationKey);
            return value;
        }

        /// <summary>
        /// Returns null for a key that the resolved language does not contain.
        /// </summary>
        public string GetStaticConfigTranslation(string langCode, string translationKey)
        {
            var dict = GetConfigTranslation(langCode);
            if (dict.Translations.ContainsKey(translationKey))
            {
                return dict.Translations[translationKey];
            }

            return null;
        }

        /// <summary>
        /// An empty or null code returns an empty dictionary without loading anything. An unknown
        /// code falls back to the default language's entries, while LanguageCode still reports the
        /// requested code. Translations is the same dictionary object that mTranslation holds.
        /// </summary>
        public eTLanguageTranslation GetConfigTranslation(string langCode)
        {
            if (string.IsNullOrEmpty(langCode))
            {
                return new eTLanguageTranslation()
                {
                    Translations = new Dictionary<string, string>()
                };
            }

            // default init
            InitDefaultIF();

            string defLang = mConfig.ClientConfig.AllowedLanguages
                                .Where(x => x.IsDefault)
                                .Select(x => x.LanguageCode)
                                .FirstOrDefault();

            bool found = mTranslation.TryGetValue(langCode, out var langDict);
            if (!found)
            {
                //fallback to default
                found = mTranslation.TryGetValue(defLang, out langDict);
            }

            return new eTLanguageTranslation()
            {
                EnvironmentID = EnvironmentID,
                LanguageCode = langCode,
                Translations = found ? langDict : null
            };
        }

        /// <summary>
        /// The language is resolved in this order: the waiting room's DefaultNewsLanguage, then the
        /// language flagged as default, then the first supported language. With no languages at all
        /// the code is null and the translation is empty.
        /// </summary>
        public eTLanguageTranslation GetWRNewsConfigTranslation()
        {
            var customerInfo = GetCustomerInfo();
            var wrConfig = GetWaitingRoomConfig();

            var lang = customerInfo.SupportedLanguages.Where(x => x.LanguageCode == wrConfig.DefaultNewsLanguage).FirstOrDefault();
            if (lang == null)
            {
                //fallback to default
                lang = customerInfo.SupportedLanguages.Where(x => x.IsDefault).FirstOrDefault();
            }
            if (lang == null)
            {
                lang = customerInfo.SupportedLanguages.FirstOrDefault();
            }

            var translation = GetConfigTranslation(lang?.LanguageCode);
            return translation;
        }

        public IEnumerable<eTNews> GetGlobalNews()
        {
            // default init
            InitDefaultIF();

            // A lazy projection, so it is evaluated against the mConfig captured here each time
            // the caller enumerates it.
            var newsList = mConfig.NewsConfig.GlobalNews.Select(x =>
                new eTNews()
                {
                    EnvironmentID = EnvironmentID,
                    Icon = x.Icon,
                    TopicTranslationKey = x.TopicTranslationKey,
                    NewsTranslationKey = x.NewsTranslationKey
                });

            return newsList;
        }

        public IEnumerable<eTNewsEntry> GetPraxisNews(IEnumerable<string> removeTypesFilter = null)
        {
            // default init
            InitDefaultIF();

            // Each entry is matched by its exact runtime type, so subclasses of the two entry
            // types match neither branch. Entries that match no branch, or whose kind is named in
            // removeTypesFilter ("eTPraxisNews" or "eTMediaNews"), map to null and are removed.
            // The outer list is materialised with ToList, but the nested topic and news
            // projections stay lazy.
            var newsList = mConfig.NewsConfig.PraxisNews.Select<DummyPraxisNewsBaseEntry, eTNewsEntry>(x =>
            {
                if (x.GetType() == typeof(DummyPraxisNewsEntry) && !(removeTypesFilter?.Contains("eTPraxisNews") == true))
                {
                    var o = (DummyPraxisNewsEntry)x;
                    var news = new eTPraxisNews()
                    {
                        EnvironmentID = EnvironmentID,
                        NewsDate = o.NewsDate,
                        NewsHeaderTranslationKey = o.NewsHeaderTranslationKey,
                        NewsHexColorCode = o.NewsHexColorCode,
                        Topics = o.Topics.Select<DummyTopicNewsEntry, eTNewsTopic>(xt => new eTNewsTopic
                        {
                            NewsTopicTranslationKey = xt.NewsTopicTranslationKey,
                            News = xt.News.Select<DummyNewsEntry, eTNews>(xtn => new eTNews
                            {
                                Icon = xtn.Icon,
                                TopicTranslationKey = xtn.TopicTranslationKey,
                                NewsTranslationKey = xtn.NewsTranslationKey
                            })
                        })


                    };
                    return news;
                }

                if (x.GetType() == typeof(DummyPraxisNewsMediaEntry) && !(removeTypesFilter?.Contains("eTMediaNews") == true))
                {
                    var o = (DummyPraxisNewsMediaEntry)x;
                    var absPath = Utility.ConvertToAbsolutePathIf(o.MediaFilePath);
                    // The playtime offset is always 0. MediaSrc is derived from the absolute media
                    // path, so both fields point to the same file.
                    var media = new eTMediaNews()
                    {
                        EnvironmentID = EnvironmentID,
                        NewsDate = o.NewsDate,
                        NewsHeaderTranslationKey = o.NewsHeaderTranslationKey,
                        NewsHexColorCode = o.NewsHexColorCode,
                        ShowMediaAsFullscreen = o.ShowMediaAsFullscreen,
                        MediaBackgroundColorCode = o.MediaBackgroundColorCode,
                        MediaPlaytimeOffsetInSeconds = 0,
                        MediaFilePath = absPath,
                        MediaSrc = MediaCenterController.GetRelativMediaLinkFromAbsoluteFilePath(EnvironmentID, absPath)
                    };
                    return media;
                }

                return null;
            }).Where(x => x != null).ToList();

            return newsList;
        }


        /// <summary>
        /// Order of the result: enabled mappings first, then the default waiting room, surgery room
        /// and adhoc room, each included only if the scope covers it. All gives the mappings plus
        /// three defaults, and Default_WR gives one entry.
        /// </summary>
        public IEnumerable<eTEnvironmentRoomEntry> GetRoomsFromConfig(eTRoomScope scope)
        {
            // default init
            InitDefaultIF();

            var storageList = new List<eTEnvironmentRoomEntry>();
            var roomConfig = mConfig.PluginConfig.RoomMappingConfig;

            if (scope == eTRoomScope.All || scope == eTRoomScope.All_Without_DEFAULTS)
            {
                storageList = roomConfig.RoomMappings.Where(x => x.Enabled).Select(x => CreateEnvironmentRoomEntry(roomConfig, x)).ToList();
            }

            if (scope == eTRoomScope.All || scope == eTRoomScope.Default_WR)
            {
                var defaultRoomEntry = CreateDefaultEnvironmentRoomEntry(roomConfig, roomConfig.DefaultWaitingRoom, isWaitingRoom: true, isSurgeryRoom: false);
                storageList.Add(defaultRoomEntry);
            }

            if (scope == eTRoomScope.All || scope == eTRoomScope.Default_SUR)
            {
                var defaultRoomEntry = CreateDefaultEnvironmentRoomEntry(roomConfig, roomConfig.DefaultSurgeryRoom, isWaitingRoom: false, isSurgeryRoom: true);
                storageList.Add(defaultRoomEntry);
            }

            if (scope == eTRoomScope.All || scope == eTRoomScope.Default_ADHOC)
            {
                var defaultAdhocEntry = CreateDefaultEnvironmentAdhocRoomEntry(roomConfig, roomConfig.DefaultAdhocRoom);
                storageList.Add(defaultAdhocEntry);
            }


            return storageList;
        }

        /// <summary>
        /// An adhoc default entry carries both room names and its message identifier, with empty
        /// strings for every id.
        /// </summary>
        private eTEnvironmentRoomEntry CreateDefaultEnvironmentAdhocRoomEntry(DummyRoomsConfig roomConfig, DummyAdhocRoom room)
        {
            return new eTEnvironmentRoomEntry()
            {
                EnvironmentID = EnvironmentID,
                DepartmentID = DepartmentID,
                IsDefault = true,
                IsAdhocRoom = true,
                MessageIdentifier = room.MessageIdentifier,
                PhysicianID = "",
                ExaminationID = "",
                SurgeryRoomID = "",
                WaitingRoomID = "",
                SurgeryRoomName = room.SurgeryRoomName,
                SurgeryRoomDescriptionTranslationKey = room.SurgeryRoomDescriptionTranslationKey,
                WaitingRoomName = room.WaitingRoomName,
                WaitingRoomDescriptionTranslationKey = room.WaitingRoomDescriptionTranslationKey,
            };
        }

        /// <summary>
        /// Only the side named by the flags gets a name and a description, and the other side gets
        /// empty strings. SurgeryRoomID and WaitingRoomID are not assigned here.
        /// </summary>
        private eTEnvironmentRoomEntry CreateDefaultEnvironmentRoomEntry(DummyRoomsConfig roomConfig, DummyDefaultRoom room, bool isWaitingRoom, bool isSurgeryRoom)
        {
            return new eTEnvironmentRoomEntry()
            {
                EnvironmentID = EnvironmentID,
                DepartmentID = DepartmentID,
                IsDefault = true,
                IsAdhocRoom = false,
                MessageIdentifier = "",
                PhysicianID = "",
                ExaminationID = "",
                SurgeryRoomName = isSurgeryRoom ? room.RoomName : "",
                SurgeryRoomDescriptionTranslationKey = isSurgeryRoom ? room.RoomDescriptionTranslationKey : "",
                WaitingRoomName = isWaitingRoom ? room.RoomName : "",
                WaitingRoomDescriptionTranslationKey = isWaitingRoom ? room.RoomDescriptionTranslationKey : "",
            };
        }

        /// <summary>
        /// Each mapping's room ids are matched against the first room with that RoomID. An id with
        /// no match leaves that room's name and description null.
        /// </summary>
        private eTEnvironmentRoomEntry CreateEnvironmentRoomEntry(DummyRoomsConfig roomConfig, DummyRoomMappingEntry mapping)
        {
            var getSurgeryRoom = new Func<string, DummyRoom>((roomID) =>
            {
                return roomConfig.SurgeryRooms.Where(x => x.RoomID == roomID).FirstOrDefault();
            });

            var getwaitingRoom = new Func<string, DummyRoom>((roomID) =>
            {
                return roomConfig.WaitingRooms.Where(x => x.RoomID == roomID).FirstOrDefault();
            });

            var surgeryRoom = getSurgeryRoom(mapping.SurgeryRoomID);
            var waitingRoom = getwaitingRoom(mapping.WaitingRoomID);

            return new eTEnvironmentRoomEntry
            {
                EnvironmentID = EnvironmentID,
                DepartmentID = DepartmentID,
                IsDefault = false,
                IsAdhocRoom = false,
                MessageIdentifier = "",

                ExaminationID = mapping.ExaminationID,
                PhysicianID = mapping.PhysicianID,
                SurgeryRoomID = mapping.SurgeryRoomID,
                WaitingRoomID = mapping.WaitingRoomID,
                SurgeryRoomName = surgeryRoom?.RoomName,
                SurgeryRoomDescriptionTranslationKey = surgeryRoom?.RoomDescriptionTranslationKey,
                WaitingRoomName = waitingRoom?.RoomName,
                WaitingRoomDescriptionTranslationKey = waitingRoom?.RoomDescriptionTranslationKey
            };
        }

        public IEnumerable<eTPhysican> GetPhysicansFromConfig()
        {
            // default init
            InitDefaultIF();

            // Unlike the other file paths in this class, PhysicianImageFilePath is passed on
            // without ConvertToAbsolutePathIf. The projection is lazy.
            return mConfig.PluginConfig.PhysiciansConfig.PhysicianMappings.Select(x => new eTPhysican
            {
                EnvironmentID = EnvironmentID,
                ExternalDepartmentID = DepartmentID,
                IsDefault = x.IsDefault,
                PhysicianID = x.PhysicianID,
                PhysicianName = x.PhysicianName,
                PhysicianImageFilePath = x.PhysicianImageFilePath,
            });
        }

        /// <summary>
        /// Reloads only when a configuration is loaded and reports IsLatest false. With mConfig
        /// null nothing happens, even though a load could be attempted.
        /// </summary>
        public void EnsureLatestVersionIf()
        {
            lock (mSyncUpdateConfig)
            {
                if (mConfig != null && mConfig.IsLatest == false)
                {
                    InitDefaultIF(true);
                }
            }
        }
        public string GetServiceListenURL()
        {
            string listenUri = _SystemConfig.GetServiceListenURL(_Logger);
            return listenUri;
        }

        /// <summary>
        /// The live monitor line is the service listen URL with "/livemon" appended. The
        /// translation dictionary is built fresh for every call instead of using mTranslation.
        /// </summary>
        public eTEnvServerConfig GetEnvConfig()
        {
            string additionalLiveMonInfoLine = GetServiceListenURL() + "/livemon";
            var config = mConfig.ToDTO(EnvironmentID, additionalLiveMonInfoLine, GetFullTranslationDictionary());
            return config;
        }

        /// <summary>
        /// ToIntDTO receives the current mConfig along with the incoming config, and the result of
        /// saving to the root folder is returned. mConfig itself is not replaced here.
        /// </summary>
        public bool ApplyNewEnvConfig(eTEnvServerConfig config)
        {
            var internalConfig = config.ToIntDTO(mConfig);
            return FileSystemConfigFileManager.SaveRequestFromAdminTool(ConfigRootPath, internalConfig);
        }

        /// <summary>
        /// Deserialises the whole configuration with Json.NET and saves it to the root folder. The
        /// save result is discarded and mConfig is not updated here.
        /// </summary>
        public void SetFullConfigFromJson(string json)
        {
            var envConfig = JsonConvert.DeserializeObject<DummyEnvironmentConfigFile>(json);
            FileSystemConfigFileManager.SaveRequestFromAdminTool(ConfigRootPath, envConfig);
        }

        #endregion

        #region Helper


        /// <summary>
        /// Ignores events for files that no longer exist, non-.json files, srvConf.json,
        /// non-Changed events and directories. This runs on the watcher's event thread.
        /// </summary>
        private void On_SettingsChangedWatcher_Changed(object sender, FileSystemEventArgs e)
        {
            if (!File.Exists(e.FullPath)
                || Path.GetExtension(e.FullPath) != ".json"
                || Path.GetFileName(e.FullPath) == "srvConf.json"
                || e.ChangeType != WatcherChangeTypes.Changed
                || (File.GetAttributes(e.FullPath) & FileAttributes.Directory) == FileAttributes.Directory)
                return;

            // Computed before the delay and the reload. It is true when the file lies in a
            // subfolder of the root.
            var pluginChange = IsPluginConfigChange(e.FullPath);
            var lastChange = File.GetLastWriteTime(e.FullPath);

            // An event carrying the same write time as the last handled one is skipped. mLastRead
            // is updated only when a callback is registered, so without a callback every event
            // reloads again.
            if (lastChange != mLastRead)
            {
                // The one-second pause gives the writer time to finish before the files are read.
                System.Threading.Thread.Sleep(1000);
                _Logger.LogInformation($"Environment-Settings change detected: ENV:{EnvironmentID}, Department:{DepartmentID} -> {e.Name}");

                // The reload runs outside mSync. Two events at the same time can therefore reload
                // concurrently, and only the callback step is serialised.
                InitDefaultIF(reloadConfig: true);

                lock (mSync)
                {
                    if (mPluginSettingsChangedCallback != null)
                    {
                        var state = GetStateInternal(pluginChange);
                        try
                        {
                            // An exception thrown by the callback is logged and swallowed, and
                            // mLastRead is still updated, so the same write is not handled again.
                            mPluginSettingsChangedCallback(state);
                        }
                        catch (Exception ex)
                        {
                            _Logger.LogError(ex, $"Environment-Settings ENV:{EnvironmentID} reload failed");
                        }
                        mLastRead = lastChange;
                    }
                }
            }
        }

        /// <summary>
        /// Merges every language section of the loaded parts in the order listed. Each non-default
        /// allowed language then receives every default-language key it lacks. Finally, the
        /// built-in client defaults are merged.
        /// </summary>
        public Dictionary<string, Dictionary<string, string>> GetFullTranslationDictionary()
        {
            // build full dictionary from all valid languages

            var defaultLang = mConfig.ClientConfig.AllowedLanguages.Where(x => x.IsDefault).FirstOrDefault();
            Dictionary<string, Dictionary<string, string>> translationDic = new Dictionary<string, Dictionary<string, string>>();
            ConfigUtility.AddMissingKeysToDic(mConfig.ClientConfig.StaticUILanguages, translationDic);
            ConfigUtility.AddMissingKeysToDic(mConfig.NewsConfig.Languages, translationDic);
            ConfigUtility.AddMissingKeysToDic(mConfig.ClientConfig.DynamicUILanguages, translationDic);
            ConfigUtility.AddMissingKeysToDic(mConfig.DSGVOConfig.DynamicUILanguages, translationDic);
            ConfigUtility.AddMissingKeysToDic(mConfig.PluginConfig.Languages, translationDic);
            ConfigUtility.AddMissingKeysToDic(mConfig.ApiConfig.Languages, translationDic);

            // get the default lang entries
            var defaultLangEntries = translationDic.Where(x => x.Key == defaultLang.LanguageCode).Select(x => x.Value).FirstOrDefault();
            // Example: default "de" has key K and "en" lacks K, so "en" gets the German text.
            // Because this loop runs over the default entries, an allowed language with no section
            // is created only when the default has at least one key.
            foreach (var item in defaultLangEntries)
            {
                foreach (var lang in mConfig.ClientConfig.AllowedLanguages)
                {
                    if (!translationDic.ContainsKey(lang.LanguageCode))
                    {
                        translationDic.Add(lang.LanguageCode, new Dictionary<string, string>());
                    }

                    var langDic = translationDic[lang.LanguageCode];

                    if (lang.LanguageCode != defaultLang.LanguageCode
                        && !langDic.ContainsKey(item.Key))
                    {
                        langDic.Add(item.Key, item.Value);     //take default translation
                    }
                }
            }

            // The built-in default client config is merged last, so its static UI keys are present
            // through AddMissingKeysToDic.
            DummyClientConfigFile empty = DummyClientConfigFile.CreateDefault();
            ConfigUtility.AddMissingKeysToDic(empty.StaticUILanguages, translationDic);

            return translationDic;
        }

        /// <summary>
        /// Called by InitInternal right after each load, so mTranslation always matches the mConfig
        /// it was built from.
        /// </summary>
        private void UpdateConfigWithDynamicData()
        {
            // build full dictionary from all valid languages
            mTranslation = GetFullTranslationDictionary();
        }

        /// <summary>
        /// Collects the LastChange of the six configuration parts plus the last database
        /// translation sync for this environment. LastChange is the newest of the seven, and States
        /// keeps all seven in this fixed order.
        /// </summary>
        private eTUIConfigState GetStateInternal(bool enableForceReload)
        {
            // default init
            InitDefaultIF();

            var timeStamps = new List<DateTime>()
            {
                mConfig.ClientConfig.LastChange,
                mConfig.NewsConfig.LastChange,
                mConfig.PluginConfig.LastChange,
                mConfig.DSGVOConfig.LastChange,
                mConfig.ApiConfig.LastChange,
                mConfig.FhirConfig.LastChange,
                _TranslationDBService.GetDBTranslationLastSyncState(EnvironmentID)
            };

            return new eTUIConfigState()
            {
                EnvironmentID = EnvironmentID,
                LastChange = timeStamps.Max(),
                ForceReload = enableForceReload,
                States = timeStamps
            };
        }

        /// <summary>
        /// An empty setting means the folder PhysicianImages under the environment root, which is
        /// created if needed. A configured folder is returned unchanged and is not created.
        /// </summary>
        private string GetAutoMapPhysicianRootFolder()
        {
            var pluginConfig = mConfig.PluginConfig;
            if (string.IsNullOrEmpty(pluginConfig.PhysiciansConfig.AutoMapPhysicianRootFolder))
            {
                // use env config root/PhysicianImages
                return GetEnvRootSubFolder("PhysicianImages");
            }

            // use provided config folder
            return pluginConfig.PhysiciansConfig.AutoMapPhysicianRootFolder;
        }

        /// <summary>
        /// Combines the root with the subfolder name and tries to create it, logging through the
        /// extension. The path is returned whatever the creation result.
        /// </summary>
        private string GetEnvRootSubFolder(string subDir)
        {
            var pluginConfig = mConfig.PluginConfig;
            var pathToDir = Path.Combine(ConfigRootPath, subDir);
            pathToDir.TryCreateDirectory(_Logger);
            return pathToDir;
        }

        /// <summary>
        /// Strips the root path out of the file's directory text, and anything left means a
        /// subfolder. Example: with root C:\cfg, the file C:\cfg\plugin\a.json leaves "\plugin" and
        /// gives true, while C:\cfg\a.json leaves "" and gives false.
        /// </summary>
        private bool IsPluginConfigChange(string path)
        {
            string dir = Path.GetDirectoryName(path);
            dir = dir.Replace(ConfigRootPath, "");

            return !string.IsNullOrEmpty(dir);
        }

        /// <summary>
        /// Options are sorted by UntilTime, and the one chosen is the option whose interval, from
        /// the previous UntilTime (exclusive) to its own (inclusive), contains the current time.
        /// The first option covers everything up to its own time. Example: with 12:00 and 18:00,
        /// 14:30 selects the second and 19:00 selects none, returning null.
        /// </summary>
        private string GetCurrentGreetingsTranslationKey(eTSmartTVConfig conf)
        {
            var options = conf.GreetingOptions.OrderBy(x => x.UntilTime);
            var now = DateTime.Now.TimeOfDay;
            eTGreetingsOption res = null;

            for (int i = 0; i < options.Count(); i++)
            {
                var indexOfpre = i - 1;
                var current = options.ElementAt(i);
                var before = options.ElementAtOrDefault(indexOfpre);

                if ((before == null && now <= current.UntilTime)
                    || (before != null && now > before.UntilTime && now <= current.UntilTime))
                {
                    res = current;
                }
            }

            return res?.TranslationKey;
        }


        #endregion
    }
}
