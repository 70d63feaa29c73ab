/*
 * Pushes waiting-room call lists, news and media state to SignalR dashboard groups keyed by
 * "room:environment" tokens. AddWaitingRoomEntry enriches, translates, filters and registers each
 * call, then appends it to one backlog shared by every room. GetCurrentPatientEntrys moves backlog
 * entries into a per-token stack, and EnsureRoomQueueStates expires them using per-environment
 * times loaded by Init. A one-second timer runs OnCheckForUpdates, which compares the backlog and
 * news list with the last snapshot by JSON and, on change, sends a dataset to each group whose
 * wait has passed. Hub callbacks add and remove connections and report media end signals.
 * InitAsync must run before any other call, because it creates the backlog, room queues, call
 * register and timer.
 */
using syriRia.eTerminalService.Configlayer;
using syriRia.eTerminalService.Configlayer.SQL;
using syriRia.eTerminalService.Core.Model;
using syriRia.eTerminalService.Core.Model.LiveMonitor;
using syriRia.eTerminalService.Core.Model.News;
using syriRia.eTerminalService.Datalayer;
using syriRia.eTerminalService.RestAPI.Controllers;
using syriRia.eTerminalService.Services.NewsProvider;
using Microsoft.ApplicationInsights;
using Microsoft.AspNetCore.SignalR;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace syriRia.eTerminalService.Services.SignalR.SmartTV
{
    /// <summary>
    /// Hub-facing members are explicit implementations of IWaitingRoomServiceInternalUseOnly, so
    /// code inside the class reaches them through GetInternalInterface(). Group, backlog and media
    /// state are all plain collections, guarded by the locks below rather than by concurrent types.
    /// </summary>
    public class SmartTVServiceImp : IeTerminalBackgroundService, ISmartTVService, IWaitingRoomServiceInternalUseOnly
    {
        #region Private Declarations

        /// <summary>
        /// Room part used when an entry names no waiting room. A token with this room matches every
        /// room of its environment, both in GetIsAllowedByDashboardFound and in backlog selection.
        /// </summary>
        private const string DEFAULT_ROOM_ID = "DEFAULT";
        private readonly ILogger<SmartTVServiceImp> _logger;
        private readonly TelemetryClient _telemetry;
        private readonly IDepartmentsConfigDataLayer _Config;
        private readonly IDataLayerService _DLService;
        private readonly INewsManager _NewsManager;
        private readonly IStateDBServiceTranslations _TranslationService;
        private readonly IStateDBServiceLiveMonitor _LiveMonitorDB;
        /// <summary>
        /// Static, so every instance shares it. It guards mGroups and the backlog, and
        /// OnCheckForUpdates holds it for a whole check. Monitor locks are reentrant, so
        /// CurrentActiveDashboardGroups can take it again inside that check.
        /// </summary>
        private static object mSYNC = new object();
        /// <summary>
        /// Guards the daily call register, the generated numbers and the day stamp while
        /// RegisterWaitingRoomCallDataset runs.
        /// </summary>
        private static object mSYNC_RegisterInfos = new object();
        /// <summary>
        /// Taken only in UpdateGroupState, and there always before mSYNC, so media end signals are
        /// handled one at a time.
        /// </summary>
        private static object mResetMovieSync = new object();
        /// <summary>
        /// Every call accepted for display, in arrival order, shared by all rooms. Entries leave
        /// only in EnsureRoomQueueStates, once their display time has run out.
        /// </summary>
        private List<WaitingRoomDataEntryContainer> _WaitingBacklogRoomQueue;
        /// <summary>
        /// One stack per token; its top is the entry pushed most recently. The stacks hold the same
        /// container objects as the backlog, so a FirstRequest stamp set by one room is seen by
        /// every room.
        /// </summary>
        private Dictionary<string, Stack<WaitingRoomDataEntryContainer>> _WaitingRoomQueueContainer;
        /// <summary>
        /// One GroupData per connected token; its key set is what CurrentActiveDashboardGroups
        /// returns.
        /// </summary>
        private Dictionary<string, GroupData> mGroups = new Dictionary<string, GroupData>();
        /// <summary>
        /// The second default group pairs the DEFAULT room with the same fallback environment
        /// string that TryGetEnvID returns.
        /// </summary>
        public readonly IEnumerable<string> DEFAULTGROUPS = new List<string>() { "DEFAULT", "DEFAULT:6f1aaaa9-6b0e-4d6d-89a9-e926a18f2b06_DEFAULT" };
        private readonly IHubContext<SmartTVSignalRHub, ISmartTVSignalRHub> _Context;

        /// <summary>
        /// Last snapshot sent. OnCheckForUpdates compares against it, and CreateCurrentGroupDataset
        /// builds every dataset from its appointments and news.
        /// </summary>
        private SmartTVServiceDataset mLastDataset;
        private System.Timers.Timer mUpdateTimer;
        /// <summary>
        /// Environment ID, then setting name, then time. Init fills it through SetTime, and GetTime
        /// adds a zero default for any key not set yet.
        /// </summary>
        private Dictionary<string, Dictionary<string, TimeSpan?>> mEnvSettings;

        /// <summary>
        /// Stamped once at construction and copied into each snapshot, so the first check always
        /// differs from the null snapshot and sends.
        /// </summary>
        private DateTime mLastServiceStart;
        /// <summary>
        /// Token mapped to the time its missing-dashboard warning was last logged; this limits that
        /// warning to once per hour per token.
        /// </summary>
        private Dictionary<string, DateTime> mLastDashboardWarningInterval;
        /// <summary>
        /// Preview news waiting to be shown, head first. Item2.FirstRequest marks when the head was
        /// first put on screen.
        /// </summary>
        private Queue<Tuple<eTNewsEntry, WaitingRoomDataEntryContainer>> mPreviewNewsContainer;

        /// <summary>
        /// Connection IDs of one token plus its media state. LastSync starts at creation, so
        /// periodic sends to a new group wait until ShouldSendToGroup's threshold has passed.
        /// </summary>
        private class GroupData
        {
            public GroupData(string roomID, ILogger? logger = null)
            {
                LastSync = DateTime.Now;
                RoomID = roomID;
                MediaState = new MediaGroupData()
                {
                    mLogger = logger
                };
                Clients = new HashSet<string>();
            }

            public MediaGroupData MediaState { get; set; }
            public string RoomID { get; private set; }
            public DateTime LastSync { get; set; }
            public HashSet<string> Clients { get; set; }
        }

        /// <summary>
        /// Media playing in a group. WaitingForMediaEndSignal stays set until a TV reports the end
        /// or AutoResetStateIf times it out, and the first send time drives the playback offset
        /// given to late joiners.
        /// </summary>
        private class MediaGroupData
        {
            public ILogger mLogger;
            public string LastSendMediaData { get; private set; }
            public bool WaitingForMediaEndSignal { get; private set; }
            public DateTime? FirstTimeMediaSendSignal { get; private set; }

            /// <summary>
            /// Sending the same media again keeps the first timestamp, so the offset keeps growing;
            /// different media restarts it. Example: media sent at 10:00:00 and again at 10:00:30
            /// still reports an offset of 30 s.
            /// </summary>
            public void SendMedia(string mediaData)
            {
                if (mediaData != LastSendMediaData)
                {
                    mLogger?.LogDebug($"[SR] [SendMedia] lock new movie");
                    LastSendMediaData = mediaData;
                    WaitingForMediaEndSignal = true;
                    FirstTimeMediaSendSignal = DateTime.Now;
                }
            }

            /// <summary>
            /// Seconds since the current media was first sent, or 0 when no media is locked.
            /// </summary>
            public double GetExpectedMediaOffsetInSeconds()
            {
                if (FirstTimeMediaSendSignal.HasValue)
                {
                    return (DateTime.Now - FirstTimeMediaSendSignal.Value).TotalSeconds;
                }

                return 0;
            }

            /// <summary>
            /// Clears all three fields whatever media is passed in, so the group returns to plan
            /// display.
            /// </summary>
            public void ResetState(string mediaData)
            {
                mLogger?.LogDebug($"[SR] [SendMedia] unlock movie");
                LastSendMediaData = null;
                WaitingForMediaEndSignal = false;
                FirstTimeMediaSendSignal = null;
            }

            /// <summary>
            /// A null limit or no media playing leaves the state as it is and returns false.
            /// Example: limit 5 min and media first sent 301 s ago gives 300000 &lt; 301000, so the
            /// state resets and the result is true.
            /// </summary>
            public bool AutoResetStateIf(TimeSpan? maxMediaTime)
            {
                bool didAutoReset = false;
                if (maxMediaTime != null)
                {
                    if (FirstTimeMediaSendSignal != null)
                    {
                        didAutoReset = maxMediaTime.Value.TotalMilliseconds < (DateTime.Now - FirstTimeMediaSendSignal.Value).TotalMilliseconds;
                        if (didAutoReset)
                        {
                            ResetState(LastSendMediaData);
                        }
                    }
                }

                return didAutoReset;
            }
        }

        /// <summary>
        /// Only stores dependencies and stamps the start time; the collections and timer are
        /// created in InitAsync.
        /// </summary>
        public SmartTVServiceImp(ILogger<SmartTVServiceImp> logger, TelemetryClient telemetryClient, IDepartmentsConfigDataLayer config, IStateDBServiceLiveMonitor liveMonitorService, IStateDBServiceTranslations translationService, IDataLayerService dlService, INewsManager newsManager, IHubContext<SmartTVSignalRHub, ISmartTVSignalRHub> hub)
        {
            mLastServiceStart = DateTime.Now;

            _logger = logger;
            _telemetry = telemetryClient;

            _Config = config;
            _DLService = dlService;
            _NewsManager = newsManager;
            _TranslationService = translationService;
            _LiveMonitorDB = liveMonitorService;
            _Context = hub;
        }

        /// <summary>
        /// The order matters. Collections are created before the timer is wired, and Init(null)
        /// loads settings before the timer starts, so the first tick already finds non-zero times.
        /// The settings callback is registered last, so later changes arrive only after the full
        /// load.
        /// </summary>
        public Task InitAsync()
        {
            _WaitingBacklogRoomQueue = new List<WaitingRoomDataEntryContainer>();
            _WaitingRoomQueueContainer = new Dictionary<string, Stack<WaitingRoomDataEntryContainer>>();

            mUpdateTimer = new System.Timers.Timer();
            mUpdateTimer.Interval = TimeSpan.FromSeconds(1).TotalMilliseconds;
            mUpdateTimer.Elapsed += OnUpdateTimer_Elapsed;

            InitRegisterCallDataset();

            Init(null);
            mUpdateTimer.Start();

            // When the callback passes a non-null state, Init reloads only that state's
            // environment.
            _Config.RegisterSettingsChangedCallback(Init);

            return Task.CompletedTask;
        }

        /// <summary>
        /// Clears the greeting cache for every environment, then refills it only for the
        /// environments reloaded here; the others refill lazily in GetCurrentGreetingsEntry. The
        /// settings and warning dictionaries are created once and kept across reloads, and each key
        /// is overwritten in place.
        /// </summary>
        private void Init(eTUIConfigState? state)
        {
            ResetCachedGreetings();

            if (mEnvSettings == null)
            {
                mEnvSettings = new Dictionary<string, Dictionary<string, TimeSpan?>>();
            }

            if (mLastDashboardWarningInterval == null)
            {
                mLastDashboardWarningInterval = new Dictionary<string, DateTime>();
            }

            // init from env
            if (state == null)
            {
                // Settings of environments no longer active are not removed and stay in
                // mEnvSettings.
                IEnumerable<eTEnvironmentEntry> envs = _Config.GetAllActiveEnvironments();

                foreach (eTEnvironmentEntry env in envs)
                {
                    string envID = env.EnvironmentID;
                    eTSmartTVConfig waitingRoomConfig = _Config.GetEnvWaitingRoomConfig(envID);
                    SetTime(envID, nameof(eTSmartTVConfig.DisplayWaitingRoomEntryBeforeRemove), waitingRoomConfig.DisplayWaitingRoomEntryBeforeRemove);
                    SetTime(envID, nameof(eTSmartTVConfig.DisplayPatientBeforeMove), waitingRoomConfig.DisplayPatientBeforeMove);
                    SetTime(envID, nameof(eTSmartTVConfig.DisplayNewsBeforeSwitch), waitingRoomConfig.DisplayNewsBeforeSwitch);
                    SetTime(envID, nameof(eTSmartTVConfig.MaxMediaDisplayEntryBeforeAutoReset), waitingRoomConfig.MaxMediaDisplayEntryBeforeAutoReset);
                    // The return value is dropped; the call is made to fill mCachedGreetings for
                    // this environment.
                    GetCurrentGreetingsEntry(waitingRoomConfig, envID);
                }
            }
            else
            {
                eTSmartTVConfig waitingRoomConfig = _Config.GetEnvWaitingRoomConfig(state.EnvironmentID);
                SetTime(state.EnvironmentID, nameof(eTSmartTVConfig.DisplayWaitingRoomEntryBeforeRemove), waitingRoomConfig.DisplayWaitingRoomEntryBeforeRemove);
                SetTime(state.EnvironmentID, nameof(eTSmartTVConfig.DisplayPatientBeforeMove), waitingRoomConfig.DisplayPatientBeforeMove);
                SetTime(state.EnvironmentID, nameof(eTSmartTVConfig.DisplayNewsBeforeSwitch), waitingRoomConfig.DisplayNewsBeforeSwitch);
                SetTime(state.EnvironmentID, nameof(eTSmartTVConfig.MaxMediaDisplayEntryBeforeAutoReset), waitingRoomConfig.MaxMediaDisplayEntryBeforeAutoReset);
                GetCurrentGreetingsEntry(waitingRoomConfig, state.EnvironmentID);
            }
        }

        /// <summary>
        /// Stopping before the work and starting in finally makes the one-second interval count
        /// from the end of each check and restarts the timer even when the check throws.
        /// </summary>
        private void OnUpdateTimer_Elapsed(object? sender, System.Timers.ElapsedEventArgs e)
        {
            try
            {
                mUpdateTimer.Stop();
                OnCheckForUpdates();
            }
            finally
            {
                mUpdateTimer.Start();
            }
        }

        /// <summary>
        /// Without force, nothing happens while no dashboard is connected. The three comparisons
        /// run in order and the first difference is enough. Only then is a new snapshot stored and
        /// sent to each group that passes ShouldSendToGroup.
        /// </summary>
        private void OnCheckForUpdates(bool force = false)
        {
            lock (mSYNC)
            {
                if (!force)
                {
                    if (CurrentActiveDashboardGroups == null || CurrentActiveDashboardGroups.Count() == 0)
                    {
                        return;
                    }
                }

                // ToList copies the list, so backlog additions made later don't change the stored
                // snapshot.
                IEnumerable<eTWaitingRoomPatientEntry> appointments = _WaitingBacklogRoomQueue.Select(x => x.Entry).ToList();
                // Runs on every tick that has groups, also when nothing is sent, so media
                // auto-reset and the preview queue advance regardless of changes.
                IEnumerable<eTNewsEntry> news = GetNextNewsEntrys();
                bool changesFound = false;

                // IsEqual compares JSON strings. With no snapshot yet, the serialized start time
                // against null counts as a change.
                if (!IsEqual(mLastServiceStart, mLastDataset?.LastServiceStart))
                {
                    changesFound = true;
                }
                else if (!IsEqual(appointments, mLastDataset?.Appointments))
                {
                    changesFound = true;
                }
                else if (!IsEqual(news, mLastDataset?.NewsEntrys))
                {
                    changesFound = true;
                }

                if (changesFound)
                {
                    mLastDataset = new SmartTVServiceDataset()
                    {
                        LastServiceStart = mLastServiceStart,
                        Appointments = appointments,
                        NewsEntrys = news
                    };

                    foreach (string envIDWithRoomToken in CurrentActiveDashboardGroups)
                    {
                        // A group skipped here keeps its old LastSync and is tried again at the
                        // next detected change.
                        if (!ShouldSendToGroup(envIDWithRoomToken, mGroups[envIDWithRoomToken].LastSync))
                        {
                            continue;
                        }

                        // LastSync is stamped before sending, so the wait counts from the attempt,
                        // not from delivery.
                        mGroups[envIDWithRoomToken].LastSync = DateTime.Now;
                        SmartTVSignalRDataset dataset = CreateCurrentGroupDataset(envIDWithRoomToken);
                        // The send isn't awaited, so the loop moves to the next group without
                        // waiting for delivery.
                        Task t = SendToSignalRAsync(envIDWithRoomToken, dataset);
                    }
                }
            }
        }

        /// <summary>
        /// Returns a fresh copy of the keys taken under mSYNC, so callers can enumerate it while
        /// groups are added or removed.
        /// </summary>
        public IEnumerable<string> CurrentActiveDashboardGroups
        {
            get
            {
                lock (mSYNC)
                {
                    return mGroups.Keys.ToList();
                }
            }
        }

        #endregion Private Declarations

        #region Interface implementation & SignalR

        #region Interface ISmartTVService

        // [SignalR] Implementation: SmartTVSignalRHub
        void IWaitingRoomServiceInternalUseOnly.AddClient(string envIDWithRoomToken, string clientID)
        {
            // Creates the group on a token's first connection, then adds the connection ID; adding
            // an ID already present changes nothing. Telemetry records the group after the add.
            lock (mSYNC)
            {
                // each room has his own group
                if (!mGroups.ContainsKey(envIDWithRoomToken))
                {
                    mGroups.Add(envIDWithRoomToken, new GroupData(envIDWithRoomToken, logger: _logger));
                }

                mGroups[envIDWithRoomToken].Clients.Add(clientID);
                TrackSignalREvent(direction: "(SmartTV -> Server)", functionName: nameof(IWaitingRoomServiceInternalUseOnly.AddClient), envIDWithRoomToken: envIDWithRoomToken, clientID: clientID, data: mGroups[envIDWithRoomToken]);
            }
        }

        // [SignalR] Implementation: SmartTVSignalRHub
        void IWaitingRoomServiceInternalUseOnly.RemoveClient(string clientID, Exception? disconnectException, out string envIDWithRoomToken)
        {
            // The out token is the first group found holding the client, or null when none does. A
            // group left empty is deleted together with its media state and LastSync, so the
            // telemetry data is then null through GetValueOrDefault.
            lock (mSYNC)
            {
                // remove client from his own group
                envIDWithRoomToken = mGroups.Where(x => x.Value.Clients.Contains(clientID)).Select(x => x.Key).FirstOrDefault();
                if (!string.IsNullOrEmpty(envIDWithRoomToken))
                {
                    mGroups[envIDWithRoomToken].Clients.Remove(clientID);
                    if (mGroups[envIDWithRoomToken].Clients.Count == 0)
                    {
                        // remove group if empty
                        mGroups.Remove(envIDWithRoomToken);
                    }

                    TrackSignalREvent(direction: "(SmartTV -> Server)", functionName: nameof(IWaitingRoomServiceInternalUseOnly.RemoveClient), envIDWithRoomToken: envIDWithRoomToken, clientID: clientID, disconnectException: disconnectException, data: mGroups.GetValueOrDefault(envIDWithRoomToken));
                }
                else
                {
                    TrackSignalREvent(direction: "(SmartTV -> Server) - NOID", functionName: nameof(IWaitingRoomServiceInternalUseOnly.RemoveClient), clientID: clientID, disconnectException: disconnectException);
                }
            }
        }

        // [SignalR] Implementation: SmartTVSignalRHub OnDataResponse()
        void IWaitingRoomServiceInternalUseOnly.SendClientStatus(string clientID, string clientStatus, out string envIDWithRoomToken)
        {
            // Only records the TV's status report in telemetry with the client's group; no state
            // changes. The client must belong to a group, because mGroups is indexed with the
            // token found.
            lock (mSYNC)
            {
                envIDWithRoomToken = mGroups.Where(x => x.Value.Clients.Contains(clientID)).Select(x => x.Key).FirstOrDefault();
                TrackSignalREvent(direction: "(SmartTV -> Server)", functionName: nameof(IWaitingRoomServiceInternalUseOnly.SendClientStatus), envIDWithRoomToken: envIDWithRoomToken, clientID: clientID, smartTVStatus: clientStatus, data: mGroups[envIDWithRoomToken]);
            }
        }

        /// <summary>
        /// Handles a TV's media end signal. The current dataset is built only to compare its media
        /// source; a mismatch is logged but the group is reset anyway. The forced check then runs
        /// even with no groups listed, so the reset can produce a new dataset at once.
        /// </summary>
        void IWaitingRoomServiceInternalUseOnly.UpdateGroupState(string envIDWithRoomToken, string mediaEndSignal)
        {
            lock (mResetMovieSync)
            {
                // send plan and wait for movie end
                var d = CreateCurrentGroupDataset(envIDWithRoomToken);
                if (d?.MediaNewsEntry?.MediaSrc != mediaEndSignal)
                {
                    _logger.LogWarning($"SmartTV is may out of sync");
                }

                if (mGroups.ContainsKey(envIDWithRoomToken))
                {
                    mGroups[envIDWithRoomToken].MediaState.ResetState(mediaEndSignal);
                    OnCheckForUpdates(force: true);
                }
            }
        }

        /// <summary>
        /// Example: if "R2:envA" has no connected dashboard but "DEFAULT" does, the state goes to
        /// "DEFAULT". With a null clientID the whole group receives it.
        /// </summary>
        async Task IWaitingRoomServiceInternalUseOnly.SendCurrentStateAsync(string envIDWithRoomToken, string? clientID)
        {
            if (!CurrentActiveDashboardGroups.Contains(envIDWithRoomToken) && CurrentActiveDashboardGroups.Any(x => DEFAULTGROUPS.Contains(x)))
            {
                // use default dashboard -> dashboard not found
                envIDWithRoomToken = DEFAULTGROUPS.FirstOrDefault();
            }

            if (CurrentActiveDashboardGroups.Contains(envIDWithRoomToken))
            {
                // send current data
                SmartTVSignalRDataset dataset = CreateCurrentGroupDataset(envIDWithRoomToken);
                await SendToSignalRAsync(envIDWithRoomToken, dataset, clientID);
            }
        }

        /// <summary>
        /// A null dataset is rebuilt for the token. The group's media state is updated only after
        /// the send, so the offset sent comes from the state before this dataset.
        /// </summary>
        private async Task SendToSignalRAsync(string envIDWithRoomToken, SmartTVSignalRDataset? dataset, string? clientID = null)
        {
            if (dataset == null)
            {
                dataset = CreateCurrentGroupDataset(envIDWithRoomToken);
            }

            if (dataset.SmartTVDisplayMode == SignalRSmartTVDisplayMode.MediaNews)
            {
                // Lets a TV joining mid-playback seek; a first send after a reset carries 0,
                // because the timestamp is set only afterwards by SendMedia.
                dataset.MediaNewsEntry.MediaPlaytimeOffsetInSeconds = mGroups[envIDWithRoomToken].MediaState.GetExpectedMediaOffsetInSeconds();
            }

            if (!string.IsNullOrEmpty(clientID))
            {
                await _Context.Clients.Client(clientID).OnDataResponse(dataset);
                TrackSignalREvent(direction: $"(Server -> SmartTV) -> C: {clientID}", functionName: nameof(IWaitingRoomServiceInternalUseOnly.SendClientStatus), envIDWithRoomToken: envIDWithRoomToken, clientID: clientID, data: mGroups[envIDWithRoomToken], dataset: dataset);
            }
            else
            {
                await _Context.Clients.Group(envIDWithRoomToken).OnDataResponse(dataset);
                TrackSignalREvent(direction: $"(Server -> SmartTV) -> G: {envIDWithRoomToken}", functionName: nameof(IWaitingRoomServiceInternalUseOnly.SendClientStatus), envIDWithRoomToken: envIDWithRoomToken, clientID: clientID, data: mGroups[envIDWithRoomToken], dataset: dataset);
            }

            _logger.LogDebug($"[SR] [{dataset.SmartTVDisplayMode}] OFFSET: {dataset.MediaNewsEntry?.MediaPlaytimeOffsetInSeconds} F: {dataset.MediaNewsEntry?.MediaFilePath}");

            // After the send, a media dataset locks or keeps the media; any other display mode
            // clears the lock so the group returns to the plan.
            if (dataset.SmartTVDisplayMode == SignalRSmartTVDisplayMode.MediaNews)
            {
                mGroups[envIDWithRoomToken].MediaState.SendMedia(dataset.MediaNewsEntry.MediaSrc);
            }
            else
            {
                // reset -> back to plan
                mGroups[envIDWithRoomToken].MediaState.ResetState(mGroups[envIDWithRoomToken].MediaState.LastSendMediaData);
            }
        }
        #endregion Interface ISmartTVService

        /// <summary>
        /// Explicit interface members can only be called through an interface reference, which this
        /// returns.
        /// </summary>
        private IWaitingRoomServiceInternalUseOnly GetInternalInterface()
        {
            return this;
        }

        /// <summary>
        /// True once more time than the shorter of the two display times plus 500 ms has passed
        /// since lastSync. Example: news 10 s and patient 5 s give thresholds of 10500 and 5500 ms,
        /// so a group last synced 6 s ago gets data. Both settings must be non-null here, because
        /// .Value is read directly.
        /// </summary>
        private bool ShouldSendToGroup(string envIDWithRoomToken, DateTime lastSync)
        {
            string envID = TryGetEnvID(envIDWithRoomToken);

            // buffer 500 msec
            double timeDiff = (DateTime.Now - lastSync).TotalMilliseconds;
            TimeSpan newsDisplayTime = GetTime(envID, nameof(eTSmartTVConfig.DisplayNewsBeforeSwitch)).Value;
            TimeSpan patientAddDisplayTime = GetTime(envID, nameof(eTSmartTVConfig.DisplayPatientBeforeMove)).Value;
            double newsIsReady = newsDisplayTime.Add(TimeSpan.FromMilliseconds(500)).TotalMilliseconds;
            double patientAddIsReady = patientAddDisplayTime.Add(TimeSpan.FromMilliseconds(500)).TotalMilliseconds;
            return newsIsReady < timeDiff || patientAddIsReady < timeDiff;
        }

        /// <summary>
        /// Enriches, translates and filters one call, registers its display text, records it in the
        /// live monitor, queues it for display when allowed, then pushes state to the default group
        /// and to the entry's own group.
        /// </summary>
        public void AddWaitingRoomEntry(eTWaitingRoomPatientEntry entry, eTLiveMonitorWaitingRoomCallType callType, eTAuthToken token = null)
        {
            if (entry != null && entry.AllowPVSDataRequest)
            {
                // GetExternalData fills only properties that are null and returns the same entry
                // even when the lookup fails.
                entry = GetExternalData(token, entry);
            }

            // An entry without a patient name is only logged; nothing is registered, pushed or
            // queued.
            if (entry != null && entry.Patient != null && !string.IsNullOrEmpty(entry.Patient.Name))
            {
                _logger.LogInformation("DashboardData Without Settings: " + JsonConvert.SerializeObject(entry));

                if (_Config.IsDepartmentModeEnabled)
                {
                    _Config.ResolveEnvironmentID(entry.DepartmentID);
                }

                // Example: room "R2" in a department resolving to "envA" gives "R2:envA"; an entry
                // with no room gives "DEFAULT:envA".
                string dashboardOnWaitingRoomEntryGroup = CreateEnvIDWithRoomToken(entry);
                string envID = TryGetEnvID(dashboardOnWaitingRoomEntryGroup);

                // Translate
                eTWaitingRoomPatientEntry entryTranslated = TranslatePropertys(envID, entry);

                // entryTranslated is the same object as entry, because TranslatePropertys changes
                // entry in place and returns it, so both names see the translated rooms and the
                // RegisterInfo set below.
                _logger.LogInformation("DashboardData ENV: " + envID);
                _logger.LogInformation("DashboardData With Settings: " + JsonConvert.SerializeObject(entryTranslated));


                eTSmartTVConfig waitingRoomConfig = _Config.GetEnvWaitingRoomConfig(envID);

                // A null or empty filter lets every entry through; otherwise the ID must match a
                // filter value exactly, case included. Example: filter ["X1", "X2"] with
                // ExaminationID "X2" passes, "x2" does not.
                IEnumerable<string> examinationFilter = waitingRoomConfig.WaitingRoomExaminationIDFilter;
                IEnumerable<string> physicanFilter = waitingRoomConfig.AllowedWaitingRoomPhysicanIDFilter;

                // Entry Filter
                bool isAllowedByExaminationFilter = examinationFilter == null ||
                    examinationFilter.Count() == 0 ||
                    examinationFilter.Where(x => entryTranslated.ExaminationID == x).FirstOrDefault() != null;
                bool isAllowedByPhysicanFilter = physicanFilter == null ||
                    physicanFilter.Count() == 0 ||
                    physicanFilter.Where(x => entryTranslated.PhysicianID == x).FirstOrDefault() != null;

                // True when any connected group could show this entry; see
                // GetIsAllowedByDashboardFound.
                bool isAllowedByDashboardFound = GetIsAllowedByDashboardFound(dashboardOnWaitingRoomEntryGroup);

                bool shouldAddToDisplay = isAllowedByDashboardFound && isAllowedByExaminationFilter && isAllowedByPhysicanFilter;
                _logger.LogInformation($"Final ADD: {shouldAddToDisplay}; DashboardFound: {isAllowedByDashboardFound}; AddWaitingRoomEntry by Filter: ExamFilter->{isAllowedByExaminationFilter}; PhysicanFilter->{isAllowedByPhysicanFilter}");

                // Example: first miss logs at once; further misses within the hour stay silent; a
                // miss after 61 min logs again. Once the dashboard is found the stamp is removed,
                // so the next miss logs immediately.
                if (!isAllowedByDashboardFound)
                {
                    //controll this every hour
                    if (!mLastDashboardWarningInterval.ContainsKey(dashboardOnWaitingRoomEntryGroup) || TimeSpan.FromHours(1).TotalMilliseconds < (DateTime.Now - mLastDashboardWarningInterval[dashboardOnWaitingRoomEntryGroup]).TotalMilliseconds)
                    {
                        mLastDashboardWarningInterval[dashboardOnWaitingRoomEntryGroup] = DateTime.Now;
                        _logger.LogWarning("Missing Dashboard (may offline) -> Dashboard-Room: " + dashboardOnWaitingRoomEntryGroup + ", Dashboard-Environment: " + CreateEnvIDWithRoomToken(DEFAULT_ROOM_ID, envID));
                    }
                }
                else
                {
                    if (mLastDashboardWarningInterval.ContainsKey(dashboardOnWaitingRoomEntryGroup))
                    {
                        mLastDashboardWarningInterval.Remove(dashboardOnWaitingRoomEntryGroup);
                    }
                }

                // Save dataset with all information
                RegisterWaitingRoomCallDataset(entryTranslated, token);

                // Push smartTV availability
                eTNotifyPatientPushResult p = _Config.GetPushService(envID).NotifyPatient(entryTranslated.Patient, entry);
                // A null push result counts as not pushed.
                bool p_isUsed = p != null && p.PatientMessageSendDone == true;
                // A successful external push marks the entry CalledBySMS; only entries without
                // one are marked CalledBySmartTV below.
                if (p_isUsed)
                {
                    _LiveMonitorDB.AddOrUpdateWaitingRoomEntry(envID, entry.DepartmentID, entryTranslated, eTLiveMonitorPatientWaitingRoomStatus.CalledBySMS);
                }


                // Only allowed entries enter the backlog. Entries blocked by a filter or a missing
                // dashboard are still registered and may still be pushed externally.
                if (shouldAddToDisplay)
                {
                    //#EasyWin -> Update the WaitingRoomQueue only if moves by external service, else the data is only used for backup purpose
                    if (!p_isUsed)
                    {
                        _LiveMonitorDB.AddOrUpdateWaitingRoomEntry(envID, entry.DepartmentID, entryTranslated, eTLiveMonitorPatientWaitingRoomStatus.CalledBySmartTV);
                    }

                    lock (mSYNC)
                    {
                        // Appended under mSYNC so a running update check never sees the backlog
                        // mid-change.
                        _WaitingBacklogRoomQueue.Add(new WaitingRoomDataEntryContainer()
                        {
                            AddStamp = DateTime.Now,
                            Entry = entryTranslated
                        });
                    }
                }

                // SignalR
                // change to all clients, not environments INFO: WaitingBacklogRoomQueue is for every dashboard the same
                GetInternalInterface().SendCurrentStateAsync(DEFAULTGROUPS.FirstOrDefault());

                // The entry's own group also receives the state; when that group isn't connected,
                // SendCurrentStateAsync may redirect to the default group. Neither send is
                // awaited.
                if (!string.IsNullOrEmpty(dashboardOnWaitingRoomEntryGroup))
                {
                    GetInternalInterface().SendCurrentStateAsync(dashboardOnWaitingRoomEntryGroup);
                }
            }
            else
            {
                _logger.LogInformation("DashboardData no valid Patient (Name) missing: " + JsonConvert.SerializeObject(entry));
            }
        }

        /// <summary>
        /// Example for an entry token "R2:envA": a connected "DEFAULT" matches by [1], "r2:envA" by
        /// [2], "DEFAULT:envA" by [3], while "R2:envB" matches nothing.
        /// </summary>
        private bool GetIsAllowedByDashboardFound(string envIDWithRoomTokenFromEntry)
        {
            string envIDEntry = TryGetEnvID(envIDWithRoomTokenFromEntry);
            string roomIDEntry = TryGetRoomID(envIDWithRoomTokenFromEntry);

            return CurrentActiveDashboardGroups.Any(x =>
            {
                string envID = TryGetEnvID(x);
                string roomID = TryGetRoomID(x);

                return
                    DEFAULTGROUPS.Contains(x) || // [1] Dashboard is Default?
                    IsEqualIgnorCase(x, envIDWithRoomTokenFromEntry) || // [2] Dashboard01 (exactly same rooms)

                    // room flexibility:
                    (
                        IsEqualIgnorCase(envIDEntry, envID) &&
                        (
                            IsEqualIgnorCase(roomID, DEFAULT_ROOM_ID) ||      // [3] Dashboard02 (master diplay 4 patient)
                            IsEqualIgnorCase(roomID, roomIDEntry)             // [4] Dashboard03 (same as room, more env)
                        )
                    );
            });
        }

        /// <summary>
        /// Moves at most one backlog entry into this token's stack per call, then expires old
        /// entries and returns the rest. Each call starts a room's display clock for a newly moved
        /// entry, so rooms fill one entry per update.
        /// </summary>
        private IEnumerable<eTWaitingRoomPatientEntry> GetCurrentPatientEntrys(string envIDWithRoomToken, int max = 4)
        {
            List<eTWaitingRoomPatientEntry> rs = new List<eTWaitingRoomPatientEntry>();
            Stack<WaitingRoomDataEntryContainer> state = GetOrCreateRoomQueue(envIDWithRoomToken);
            lock (state)
            {
                // Nothing moves when the stack is full (max defaults to 4) or the backlog is
                // empty.
                if (state.Count() < max && _WaitingBacklogRoomQueue.Count() >= 1)
                {
                    WaitingRoomDataEntryContainer elem = state.PeekOrDefault();
                    // Example: move time 5 s and top entry first shown 6 s ago gives 5000 < 6000,
                    // so the next entry moves in. An empty stack always takes one; a top entry
                    // without a stamp blocks moving.
                    bool shouldMove = (elem == null) || (elem != null && elem.FirstRequest != null &&
                        GetTimeFromEnvIDWithRoomToken(envIDWithRoomToken, nameof(eTSmartTVConfig.DisplayPatientBeforeMove)).Value.TotalMilliseconds < (DateTime.Now - elem.FirstRequest.Value).TotalMilliseconds);

                    if (shouldMove)
                    {
                        WaitingRoomDataEntryContainer entry = TryGetNextMatchingEntryFromBacklog(envIDWithRoomToken, state);

                        if (entry != null)
                        {
                            // The container is shared across rooms, so only the first room to show
                            // an entry stamps it, and every room then expires it on that same
                            // clock.
                            if (entry.FirstRequest == null)
                            {
                                entry.FirstRequest = DateTime.Now;
                            }

                            // The backlog query already skips entries in this stack; this check
                            // keeps the stack free of duplicates in any case.
                            if (!state.Contains(entry))
                            {
                                state.Push(entry);
                            }
                        }
                    }
                }

                // Expires entries and fills rs with the ones that remain.
                EnsureRoomQueueStates(envIDWithRoomToken, rs, max);
            }

            return rs;
        }

        /// <summary>
        /// Returns the oldest backlog entry that fits this token and isn't already in its stack, or
        /// null when none fits.
        /// </summary>
        private WaitingRoomDataEntryContainer? TryGetNextMatchingEntryFromBacklog(string envIDWithRoomToken, Stack<WaitingRoomDataEntryContainer> currentState)
        {
            WaitingRoomDataEntryContainer? entry = null;

            string envID = TryGetEnvID(envIDWithRoomToken);
            string roomID = TryGetRoomID(envIDWithRoomToken);

            string? departmentID = _Config.ResolveDepartmentID(envID);
            IQueryable<WaitingRoomDataEntryContainer> query = null;
            if (_Config.IsDepartmentModeEnabled)
            {
                // In department mode only entries of the department resolved from the token's
                // environment qualify.
                query = _WaitingBacklogRoomQueue.Where(x => x.Entry.DepartmentID == departmentID).AsQueryable();
            }
            else
            {
                query = _WaitingBacklogRoomQueue.AsQueryable();
            }

            // A specific room takes only entries for that room; an empty or DEFAULT room takes
            // entries for every room. Example: "DEFAULT:envA" can take an "R2" entry, "R3:envA"
            // cannot.
            if (!string.IsNullOrEmpty(roomID) && !IsEqualIgnorCase(roomID, DEFAULT_ROOM_ID))
            {
                query = query.Where(x =>
                    x.Entry.WaitingRoomID == roomID
                );
            }

            foreach (var rawEntry in query.ToList())
            {
                if (!currentState.Contains(rawEntry))
                {
                    entry = rawEntry;
                    break;
                }
            }

            return entry;
        }

        /// <summary>
        /// Drops entries from the stack and the backlog once they have been shown longer than
        /// DisplayWaitingRoomEntryBeforeRemove; every other entry checked is appended to newState.
        /// Only tokens that already own a stack are processed.
        /// </summary>
        private void EnsureRoomQueueStates(string? envIDWithRoomToken = null, List<eTWaitingRoomPatientEntry>? newState = null, int max = 4)
        {
            lock (_WaitingRoomQueueContainer)
            {
                Stack<WaitingRoomDataEntryContainer>? currentState = _WaitingRoomQueueContainer.Where(x => x.Key == envIDWithRoomToken).Select(x => x.Value).FirstOrDefault();
                if (currentState != null)
                {
                    // Only the entries PeekChunk(max) returns are checked and reported.
                    IEnumerable<WaitingRoomDataEntryContainer> entrys = currentState.PeekChunk(max);
                    foreach (WaitingRoomDataEntryContainer elem in entrys)
                    {
                        if (elem.FirstRequest != null)
                        {
                            // Example: removal time 60 s and first shown 61 s ago gives 60000 <
                            // 61000, so the entry is dropped. Entries never shown have no stamp
                            // and are kept.
                            if (GetTimeFromEnvIDWithRoomToken(envIDWithRoomToken, nameof(eTSmartTVConfig.DisplayWaitingRoomEntryBeforeRemove)).Value.TotalMilliseconds < (DateTime.Now - elem.FirstRequest.Value).TotalMilliseconds)
                            {
                                // Rebuilding a Stack from an enumeration pushes the items in
                                // enumeration order, so the enumeration is reversed first and the
                                // rebuilt stack keeps the remaining entries in their order. The
                                // expired entry also leaves the shared backlog, so no other room
                                // can pick it up again.
                                currentState = new Stack<WaitingRoomDataEntryContainer>(currentState.Where(x => x != elem).Reverse());
                                _WaitingBacklogRoomQueue.Remove(elem);
                                continue;
                            }
                        }

                        if (newState != null)
                        {
                            newState.Add(elem.Entry);
                        }
                    }

                    // Rebuilding creates a new Stack object, so the dictionary entry is replaced
                    // with it; without this the removals would be lost.
                    GetOrCreateRoomQueue(envIDWithRoomToken, currentState);
                }
            }
        }

        /// <summary>
        /// The translation service supplies room IDs and names; descriptions are chosen in the
        /// environment's default language.
        /// </summary>
        private eTWaitingRoomPatientEntry? TranslatePropertys(string envID, eTWaitingRoomPatientEntry entry)
        {
            eTTranslationHelperResult tResult = _TranslationService.ResolveRoomTranslation(new eTTranslationHelper()
            {
                EnvironmentID = envID,
                PhysicianID = entry.PhysicianID,
                PhysicianName = entry.PhysicianName,
                ExaminationID = entry.ExaminationID,
                ExaminationName = entry.Examination,
                SurgeryRoomID = entry.SurgeryRoomID,
                SurgeryRoomName = entry.SurgeryRoomName,
                WaitingRoomID = entry.WaitingRoomID,
                WaitingRoomName = entry.WaitingRoomName
            });

            eTLanguageTranslation i_defaultTranslation = GetConfigTranslation(envID);

            entry.SurgeryRoomID = tResult.SurgeryRoomID;
            entry.SurgeryRoomName = tResult.SurgeryRoomName;
            entry.SurgeryRoomDescription = TryGetTranslation(i_defaultTranslation.LanguageCode, tResult.SurgeryRoomDescriptions);

            entry.WaitingRoomID = tResult.WaitingRoomID;
            entry.WaitingRoomName = tResult.WaitingRoomName;
            entry.WaitingRoomDescription = TryGetTranslation(i_defaultTranslation.LanguageCode, tResult.WaitingRoomDescriptions);

            return entry;
        }

        /// <summary>
        /// Example: language "de" with {"de": "", "en": "Floor 2"} gives "Floor 2". Null when no
        /// translation has a value.
        /// </summary>
        private string? TryGetTranslation(string langCode, IEnumerable<KeyValuePair<string, string>> translations)
        {
            string? rs = translations.Where(x => x.Key == langCode).Select(x => x.Value).FirstOrDefault();
            if (string.IsNullOrEmpty(rs))
            {
                // FALLBACK den einzigen, der einen Wert hat nehmen...
                rs = translations.Where(x => !string.IsNullOrEmpty(x.Value)).Select(x => x.Value).FirstOrDefault();
            }

            return rs;
        }

        /// <summary>
        /// An empty token maps to the first default group. A passed stack replaces the stored one;
        /// otherwise an empty stack is created on first use.
        /// </summary>
        private Stack<WaitingRoomDataEntryContainer> GetOrCreateRoomQueue(string envIDWithRoomToken, Stack<WaitingRoomDataEntryContainer>? data = null)
        {
            lock (_WaitingRoomQueueContainer)
            {
                if (string.IsNullOrEmpty(envIDWithRoomToken))
                {
                    envIDWithRoomToken = DEFAULTGROUPS.FirstOrDefault();
                }

                if (_WaitingRoomQueueContainer == null)
                {
                    _WaitingRoomQueueContainer = new Dictionary<string, Stack<WaitingRoomDataEntryContainer>>();
                }

                if (!_WaitingRoomQueueContainer.ContainsKey(envIDWithRoomToken))
                {
                    _WaitingRoomQueueContainer.Add(envIDWithRoomToken, new Stack<WaitingRoomDataEntryContainer>());
                }

                if (data != null)
                {
                    _WaitingRoomQueueContainer[envIDWithRoomToken] = data;
                }

                return _WaitingRoomQueueContainer[envIDWithRoomToken];
            }
        }

        /// <summary>
        /// Builds one token's dataset from the last snapshot, using the environment parsed from the
        /// token for logos, audio, font sizes and call lines.
        /// </summary>
        private SmartTVSignalRDataset CreateCurrentGroupDataset(string envIDWithRoomToken)
        {
            string envID = TryGetEnvID(envIDWithRoomToken);

            // choose plans
            IEnumerable<eTWaitingRoomPatientEntry> plans = null;
            if (mLastDataset?.Appointments == null || mLastDataset?.Appointments.Count() <= 0)
            {
                plans = mLastDataset?.Appointments;
            }
            else
            {
                plans = GetCurrentPatientEntrys(envIDWithRoomToken);
            }

            eTNewsEntry newsEntry = null;
            if (mLastDataset?.NewsEntrys == null || mLastDataset?.NewsEntrys.Count() <= 0)
            {
                newsEntry = mLastDataset?.NewsEntrys.Where(x => x.EnvironmentID == "6f1aaaa9-6b0e-4d6d-89a9-e926a18f2b06_DEFAULT").FirstOrDefault();
            }
            else
            {
                newsEntry = GetCurrentNewsEntry(envIDWithRoomToken);
            }

            bool wasNewsFound = mLastDataset?.NewsEntrys.Where(x => x != null && x.EnvironmentID == envID).Count() > 0;

            eTSmartTVConfig conf = _Config.GetEnvWaitingRoomConfig(envID);
            // The news entry is cast to both types with "as", so at most one of MediaNewsEntry and
            // TextNewsEntry is set, according to its runtime type.
            SmartTVSignalRDataset result = new SmartTVSignalRDataset()
            {
                Options = new SmartTVOptionsSignalRDataset()
                {
                    CustomerLogoURL = ImageCenterController.GetCustomerLogoURL(envID),
                    CustomerPatientCallAudioURL = MediaCenterController.GetRelativPatientCallAudio(envID),
                    LeftPanel_FontSizeModifier = conf.LeftPanel_FontSizeModifier,
                    RightPanel_FontSizeModifier = conf.RightPanel_FontSizeModifier,
                },

                CallEntrys = plans?.Select(x => ConvertToCallDataSet(x, conf, envID)).ToList(),

                MediaNewsEntry = newsEntry as eTMediaNews,
                TextNewsEntry = newsEntry as eTTranslatedPraxisNews,
            };

            if (result.SmartTVDisplayMode == SignalRSmartTVDisplayMode.TextNews)
            {
                result.TextNewsEntry.NewsHeaderTranslationKey = "use newsHeader field instead";
            }

            return result;
        }

        /// <summary>
        /// Needs the RegisterInfo that RegisterWaitingRoomCallDataset set on the entry. The
        /// greeting comes from the per-environment cache, and the room lines from the translated
        /// entry.
        /// </summary>
        private SmartTVCallSignalRDataset ConvertToCallDataSet(eTWaitingRoomPatientEntry? entry, eTSmartTVConfig conf, string envID)
        {
            eTSmartTVCallRegisterInfo? regInfo = entry.RegisterInfo;
            SmartTVCallSignalRDataset rs = new SmartTVCallSignalRDataset()
            {
                GreetingsLineBlock = GetCurrentGreetingsEntry(conf, envID),
                CallRenderMode = Convert(regInfo.CallRenderMode),
                FirstLineBlock = regInfo.FirstLineBlock,
                SecondLineBlock = regInfo.SecondLineBlock,

                RoomNameLineBlock = entry.SurgeryRoomName,
                RoomWalkDescriptionLineBlock = entry.SurgeryRoomDescription
            };

            return rs;
        }

        private SignalRSmartTVCallDisplayMode Convert(eTSmartTVPatientRenderMode renderMode)
        {
            return SignalRSmartTVCallDisplayMode.Default;
        }
        #endregion Interface & SignalR

        #region Fake pending patienten registering

        /// <summary>
        /// Today's entries that received a RegisterInfo, so a repeated call of the same appointment
        /// reuses its lines or ticket number. Cleared when the day changes.
        /// </summary>
        List<eTWaitingRoomPatientEntry> _SmartTVPendingCallRegister = null;

        private void InitRegisterCallDataset()
        {
            _SmartTVPendingCallRegister = new List<eTWaitingRoomPatientEntry>();
        }

        /// <summary>
        /// Gives each appointment one display form per day. An entry already registered today gets
        /// its stored RegisterInfo; a new one gets a name-based or numeric one according to the
        /// environment's render mode.
        /// </summary>
        public eTSmartTVCallRegisterInfo? RegisterWaitingRoomCallDataset(eTWaitingRoomPatientEntry entry, eTAuthToken token = null)
        {
            lock (mSYNC_RegisterInfos)
            {
                // reset every day
                if (mDateOfFirstDayNumber == null)
                {
                    mDateOfFirstDayNumber = DateTime.Now;
                }

                // Only the day of the month is compared. Example: first registration on the 3rd,
                // next call on the 4th: register and numbers are cleared, and numbering in ModeF
                // restarts at 1.
                if (mDateOfFirstDayNumber.Value.Day != DateTime.Now.Day)
                {
                    mDateOfFirstDayNumber = DateTime.Now;
                    _SmartTVPendingCallRegister.Clear();
                    if (mGeneratedNumbers != null)
                    {
                        mGeneratedNumbers.Clear();
                    }
                }

                // Lookup is by AppointmentID; with duplicates, the first registered entry wins.
                eTWaitingRoomPatientEntry? smartEntry = _SmartTVPendingCallRegister.Where(x => x.AppointmentID == entry.AppointmentID).FirstOrDefault();
                if (smartEntry?.RegisterInfo != null)
                {
                    entry.RegisterInfo = smartEntry.RegisterInfo;
                }

                // An entry arriving with a RegisterInfo and no match in the register keeps it and
                // isn't added to the register.
                if (entry.RegisterInfo == null)
                {
                    // create
                    entry.RegisterInfo = new eTSmartTVCallRegisterInfo();
                    string envIDWithRoomToken = CreateEnvIDWithRoomToken(entry);
                    string envID = TryGetEnvID(envIDWithRoomToken);

                    eTSmartTVConfig config = _Config.GetEnvWaitingRoomConfig(envID);
                    // Only ModeF and ModeG get numbers; every other mode shows names.
                    switch (config.PatientRenderMode)
                    {
                        case eTSmartTVPatientRenderMode.ModeF_Nummeric_DaylieReset:
                        case eTSmartTVPatientRenderMode.ModeG_Nummeric_Random:
                            CreateNumericRegisterInfo(config, entry);
                            break;
                        default:
                            CreatePatientCallRegisterInfo(config, entry);
                            break;
                    }

                    entry.RegisterInfo.CallRenderMode = config.PatientRenderMode;
                    _SmartTVPendingCallRegister.Add(entry);
                }
            }

            return entry.RegisterInfo;
        }

        /// <summary>
        /// Day of the last register reset; null until the first registration.
        /// </summary>
        DateTime? mDateOfFirstDayNumber = null;

        /// <summary>
        /// ModeC_PreName_Full_Name_Full puts the full name on one line; the other name modes put
        /// the first name on line one and the name on line two, each formatted by the Patient for
        /// the mode.
        /// </summary>
        private void CreatePatientCallRegisterInfo(eTSmartTVConfig config, eTWaitingRoomPatientEntry? entry)
        {
            eTSmartTVCallRegisterInfo? regInfo = new eTSmartTVCallRegisterInfo();
            bool showFullName = config.PatientRenderMode == eTSmartTVPatientRenderMode.ModeC_PreName_Full_Name_Full;
            if (showFullName)
            {
                regInfo.FirstLineBlock = entry.Patient?.GetFullName(config.PatientRenderMode);
            }
            else
            {
                regInfo.FirstLineBlock = entry.Patient?.GetFirstName(config.PatientRenderMode);
                regInfo.SecondLineBlock = entry.Patient?.GetName(config.PatientRenderMode);
            }

            entry.RegisterInfo = regInfo;
        }

        /// <summary>
        /// A single list for all environments, so ModeF numbering and ModeG uniqueness span every
        /// environment. Cleared on day change.
        /// </summary>
        List<int> mGeneratedNumbers = null;
        /// <summary>
        /// Environment ID to translated greeting; reset by Init and filled lazily.
        /// </summary>
        Dictionary<string, string> mCachedGreetings = null;

        /// <summary>
        /// The ticket number goes on line one only; line two stays empty.
        /// </summary>
        private void CreateNumericRegisterInfo(eTSmartTVConfig config, eTWaitingRoomPatientEntry? entry)
        {
            eTSmartTVCallRegisterInfo? regInfo = new eTSmartTVCallRegisterInfo();
            int nextNumber = GetNextNumberByMode(config);

            regInfo.FirstLineBlock = nextNumber.ToString();
            entry.RegisterInfo = regInfo;
        }

        /// <summary>
        /// Modes other than F and G return 0; RegisterWaitingRoomCallDataset only calls this for F
        /// and G, under mSYNC_RegisterInfos.
        /// </summary>
        private int GetNextNumberByMode(eTSmartTVConfig config)
        {
            int number = 0;

            if (mGeneratedNumbers == null)
            {
                mGeneratedNumbers = new List<int>();
            }

            if (config.PatientRenderMode == eTSmartTVPatientRenderMode.ModeF_Nummeric_DaylieReset)
            {
                // ModeF_Nummeric_DaylieReset counts up from 1 each day. With 1, 2 and 3 already given out, the
                // next ticket is 4.
                int max = 0;
                if (mGeneratedNumbers.Count > 0)
                {
                    max = mGeneratedNumbers.Max();
                }

                int newNumber = max + 1;
                mGeneratedNumbers.Add(newNumber);
                number = newNumber;
            }
            else if (config.PatientRenderMode == eTSmartTVPatientRenderMode.ModeG_Nummeric_Random)
            {
                // ModeG_Nummeric_Random draws from 1000 to 99998, because the upper bound of
                // Random.Next is exclusive. It draws again until it gets a number not yet used
                // today.
                Random r = new Random();
                int max = config.PatientRenderMode == eTSmartTVPatientRenderMode.ModeG_Nummeric_Random ? 99999 : 9999;
                int newNumber = r.Next(1000, max);
                while (mGeneratedNumbers.Contains(newNumber))
                {
                    newNumber = r.Next(1000, max);
                }

                if (!mGeneratedNumbers.Contains(newNumber))
                {
                    mGeneratedNumbers.Add(newNumber);
                    number = newNumber;
                }
            }

            return number;
        }

        #endregion Fake pending patienten registering

        #region News Manager

        /// <summary>
        /// Queues a news entry to show before regular news. Without a token the entry is aimed at
        /// the DEFAULT room of envID. The container's FirstRequest stays null until first shown.
        /// </summary>
        public void PreviewNewsEntry(eTNewsEntry entry, string envID, string? envIDWithRoomToken)
        {
            if (mPreviewNewsContainer == null)
            {
                mPreviewNewsContainer = new Queue<Tuple<eTNewsEntry, WaitingRoomDataEntryContainer>>();
            }

            if (string.IsNullOrEmpty(envIDWithRoomToken))
            {
                envIDWithRoomToken = CreateEnvIDWithRoomToken(roomID: DEFAULT_ROOM_ID, envID: envID);
            }

            WaitingRoomDataEntryContainer container = new WaitingRoomDataEntryContainer()
            {
                AddStamp = DateTime.Now,
                EnvIDWithRoomToken = envIDWithRoomToken
            };

            mPreviewNewsContainer.Enqueue(new Tuple<eTNewsEntry, WaitingRoomDataEntryContainer>(entry, container));
        }

        /*
         * + if new news -> set in Tuple -> ContainerEntry.FirstRequest = DateTime.Now;
             -> bei erneuter prüfung:
                wenn FirstRequest > time -> next ? next : (peek news - wenn nicht erstmal warten)
         */
        private IEnumerable<eTNewsEntry> GetNextNewsEntrys()
        {
            // Auto-resets media that ran past its limit, collects environments of groups still
            // waiting for a media end, and asks the news manager for the next entries with that
            // list. A pending preview goes to the front.
            _logger?.LogDebug($"[SR] [Trigger - GetNextNewsEntrys]");
            List<bool> f = this.mGroups.Select(x => x.Value.MediaState.AutoResetStateIf(GetTimeFromEnvIDWithRoomToken(x.Key, nameof(eTSmartTVConfig.MaxMediaDisplayEntryBeforeAutoReset)))).ToList();

            // After the reset above, only groups still inside their media limit are listed, so
            // their environments are handed to the news manager as waiting.
            List<string> waitingForMovieEnds = this.mGroups.Where(x => x.Value.MediaState.WaitingForMediaEndSignal).Select(x => TryGetEnvID(x.Key)).ToList();
            var newsEntrys = _NewsManager.GetNextEnvironmentNewsEntrys(waitingForMovieEnds).ToList<eTNewsEntry>();
            if (mPreviewNewsContainer != null && mPreviewNewsContainer.Count > 0)
            {
                Tuple<eTNewsEntry, WaitingRoomDataEntryContainer> entry = mPreviewNewsContainer.Peek();
                TimeSpan displayTime = GetTime(entry.Item1.EnvironmentID, nameof(eTSmartTVConfig.DisplayNewsBeforeSwitch)).Value;
                // Example: display time 20 s. The first call stamps the head; calls within 20 s
                // keep it; the first call after that dequeues it but still shows it once, and the
                // next call moves to the following preview.
                bool shouldShowFirst = !entry.Item2.FirstRequest.HasValue || entry.Item2.FirstRequest.HasValue && DateTime.Now - entry.Item2.FirstRequest.Value < displayTime;
                var container = shouldShowFirst ? mPreviewNewsContainer.Peek() : mPreviewNewsContainer.Dequeue();
                if (container.Item2.FirstRequest == null)
                {
                    container.Item2.FirstRequest = DateTime.Now;
                }

                // At index 0 the preview wins in GetCurrentNewsEntry, which takes the first entry
                // of a matching environment.
                newsEntrys.Insert(0, entry.Item1);
            }

            return newsEntrys;
        }

        /// <summary>
        /// First non-null news of the token's environment from the last snapshot, or null.
        /// </summary>
        private eTNewsEntry GetCurrentNewsEntry(string envIDWithRoomToken)
        {
            string envID = TryGetEnvID(envIDWithRoomToken);
            return mLastDataset?.NewsEntrys.Where(x => x != null && x.EnvironmentID == envID).FirstOrDefault();
        }

        #endregion News Manager

        #region Greetings - Send static dashboard text
        /// <summary>
        /// Replaces the whole cache, so every environment is translated again on next use.
        /// </summary>
        private void ResetCachedGreetings()
        {
            mCachedGreetings = new Dictionary<string, string>();
        }

        /// <summary>
        /// Translates on a miss or empty value and caches the result. With no greeting key
        /// configured, the cached value, or null, is returned.
        /// </summary>
        private string GetCurrentGreetingsEntry(eTSmartTVConfig config, string envID)
        {
            if (mCachedGreetings == null)
            {
                mCachedGreetings = new Dictionary<string, string>();
            }

            // check cache
            if (!mCachedGreetings.ContainsKey(envID) || string.IsNullOrEmpty(mCachedGreetings[envID]))
            {
                if (!string.IsNullOrEmpty(config.CurrentGreetingOptionsTranslationKey))
                {
                    // update chache
                    eTLanguageTranslation i_defaultTranslation = GetConfigTranslation(envID);
                    string text = TranslateKey(i_defaultTranslation, config.CurrentGreetingOptionsTranslationKey);
                    mCachedGreetings[envID] = text;
                }
            }

            // use cache
            return mCachedGreetings.GetValueOrDefault(envID);
        }

        /// <summary>
        /// A missing key gives "", which the cache treats as a miss, so it's looked up again on the
        /// next call.
        /// </summary>
        private string TranslateKey(eTLanguageTranslation translation, string key)
        {
            if (!translation.Translations.ContainsKey(key))
            {
                return "";
            }

            return translation.Translations[key];
        }
        #endregion

        #region GroupTracking

        /// <summary>
        /// Adds only the values that were passed; dataset, group and exception are stored as JSON
        /// strings. The event name is "SignalR - " plus the function name.
        /// </summary>
        private void TrackSignalREvent(string direction, string functionName, SmartTVSignalRDataset? dataset = null, GroupData? data = null, string envIDWithRoomToken = null, string clientID = null, string? smartTVStatus = null, Exception? disconnectException = null)
        {
            Dictionary<string, string> telemetryData = new Dictionary<string, string>();

            if (!string.IsNullOrEmpty(direction))
            {
                telemetryData["TransportDirection"] = direction;
            }

            if (dataset != null)
            {
                telemetryData["SmartTVDataSet"] = JsonConvert.SerializeObject(dataset);
            }

            if (data != null)
            {
                telemetryData["SignalRGroupData"] = JsonConvert.SerializeObject(data);
            }

            if (disconnectException != null)
            {
                telemetryData["SignalRDisconnectException"] = JsonConvert.SerializeObject(disconnectException);
            }

            if (!string.IsNullOrEmpty(envIDWithRoomToken))
            {
                telemetryData["RoomID"] = envIDWithRoomToken;
            }

            if (!string.IsNullOrEmpty(clientID))
            {
                telemetryData["SignalRConnectionID"] = clientID;
            }

            if (!string.IsNullOrEmpty(smartTVStatus))
            {
                telemetryData["SmartTVHardware"] = smartTVStatus;
            }

            TrackSignalREvent(functionName, data: telemetryData);
        }

        private void TrackSignalREvent(string functionName, IDictionary<string, string>? data = null)
        {
            _telemetry.TrackEvent("SignalR - " + functionName, data);
        }

        #endregion

        #region HELPER
        /// <summary>
        /// GetTime is called first because it creates the environment's dictionary; the indexer
        /// below would throw for a new environment otherwise.
        /// </summary>
        private void SetTime(string envID, string key, TimeSpan? value)
        {
            TimeSpan? old = GetTime(envID, key);
            mEnvSettings[envID][key] = value;
        }

        private TimeSpan? GetTimeFromEnvIDWithRoomToken(string envIDWithRoomToken, string key)
        {
            string envID = TryGetEnvID(envIDWithRoomToken);
            return GetTime(envID, key);
        }

        /// <summary>
        /// Unknown environments and keys are added with zero, so a setting never loaded reads as
        /// TimeSpan.Zero. A null stored by SetTime is returned as null.
        /// </summary>
        private TimeSpan? GetTime(string envID, string key)
        {
            if (!mEnvSettings.ContainsKey(envID))
            {
                mEnvSettings.Add(envID, new Dictionary<string, TimeSpan?>());
            }

            if (!mEnvSettings[envID].ContainsKey(key))
            {
                mEnvSettings[envID].Add(key, TimeSpan.Zero);
            }

            return mEnvSettings[envID][key];
        }

        private Version GetAppVersion()
        {
            return System.Reflection.Assembly.GetExecutingAssembly().GetName().Version;
        }

        eTLanguageTranslation GetConfigTranslation(string envID)
        {
            return _Config.GetWRNewsConfigTranslation(envID);
        }

        /// <summary>
        /// Compares by JSON text. Two nulls are equal; null against any object is not; objects with
        /// equal serialized values are equal even if they are different instances.
        /// </summary>
        private bool IsEqual(object? objA, object? objB)
        {
            string? a = null;
            string? b = null;

            if (objA != null)
            {
                a = JsonConvert.SerializeObject(objA);
            }

            if (objB != null)
            {
                b = JsonConvert.SerializeObject(objB);
            }

            return a == b;
        }

        /// <summary>
        /// A missing room becomes DEFAULT, and a missing department becomes "*" before environment
        /// resolution.
        /// </summary>
        private string CreateEnvIDWithRoomToken(eTWaitingRoomPatientEntry? entry)
        {
            string roomID = entry?.WaitingRoomID;
            if (entry == null || string.IsNullOrEmpty(entry.WaitingRoomID))
            {
                roomID = DEFAULT_ROOM_ID;
            }

            string departmentID = entry?.DepartmentID;
            if (entry == null || string.IsNullOrEmpty(entry.DepartmentID))
            {
                departmentID = "*";
            }

            string? envID = _Config.ResolveEnvironmentID(departmentID);
            return CreateEnvIDWithRoomToken(roomID, envID);
        }

        /// <summary>
        /// A null envID yields "R2:", which TryGetEnvID and TryGetRoomID parse to their defaults.
        /// </summary>
        private string CreateEnvIDWithRoomToken(string roomID, string? envID)
        {
            return roomID + ":" + envID;
        }

        /// <summary>
        /// Example: "R2:envA" gives "R2". A token without ':' or without exactly two non-empty
        /// parts, such as "R2:" or "a:b:c", gives "DEFAULT".
        /// </summary>
        private string TryGetRoomID(string envIDWithRoomToken)
        {
            string rs = DEFAULTGROUPS.FirstOrDefault();
            if (envIDWithRoomToken.Contains(":"))
            {
                string[] parts = envIDWithRoomToken.Split(":", StringSplitOptions.RemoveEmptyEntries);
                if (parts.Length == 2)
                {
                    rs = parts[0];
                }
            }

            return rs;
        }

        /// <summary>
        /// Example: "R2:envA" gives "envA". Tokens that don't split into exactly two non-empty
        /// parts give the fixed fallback environment string.
        /// </summary>
        private string TryGetEnvID(string envIDWithRoomToken)
        {
            string rs = "6f1aaaa9-6b0e-4d6d-89a9-e926a18f2b06_DEFAULT";
            if (envIDWithRoomToken.Contains(":"))
            {
                string[] parts = envIDWithRoomToken.Split(":", StringSplitOptions.RemoveEmptyEntries);
                if (parts.Length == 2)
                {
                    rs = parts[1];
                }
            }

            return rs;
        }

        /// <summary>
        /// Ordinal and case-insensitive; two nulls are equal.
        /// </summary>
        private bool IsEqualIgnorCase(string a, string b)
        {
            return string.Equals(a, b, StringComparison.OrdinalIgnoreCase);
        }
        #endregion

        #region Logic to get External Data

        /// <summary>
        /// Fills gaps in the call from the appointment starting closest to now. Properties are
        /// matched by name, and only those that are null on the call and writable are copied, so
        /// existing values are never overwritten. On any failure the entry comes back as it is at
        /// that point.
        /// </summary>
        private eTWaitingRoomPatientEntry? GetExternalData(eTAuthToken publicAPIAuthToken, eTWaitingRoomPatientEntry foundData)
        {
            try
            {
                eTAppointmentResult res = _DLService.GetAppointments(DateTime.Now, foundData.Patient, publicAPIAuthToken);
                if (res.WasSuccessfull)
                {
                    // With no closest appointment the call is returned unchanged.
                    eTAppointment? el = Utility.FindClosestStartEntryToNow(res.Appointments);
                    System.Type type = foundData.GetType();
                    if (el != null)
                    {
                        // Value-type properties are never null, so only reference and nullable
                        // properties can be filled. Example: a call with a null PhysicianName
                        // takes the appointment's PhysicianName.
                        foreach (var PVC in type.GetProperties())
                        {
                            var source = PVC.GetValue(foundData);
                            bool foundInPS = el.GetType().GetProperty(PVC.Name) != null;
                            if (foundInPS)
                            {
                                var paired = el.GetType().GetProperty(PVC.Name);
                                var sourcePair = el.GetType().GetProperty(paired.Name).GetValue(el);
                                if (source == null && sourcePair != null && PVC.CanWrite)
                                {
                                    PVC.SetValue(foundData, sourcePair);
                                }
                            }
                        }

                        // The Patient is then merged the same way, one level down, when both sides
                        // have one.
                        if (foundData.Patient != null && el.Patient != null)
                        {
                            System.Type type1 = foundData.Patient.GetType();
                            foreach (var PVC in type1.GetProperties())
                            {
                                var source = PVC.GetValue(foundData.Patient);
                                bool foundInPS = el.Patient.GetType().GetProperty(PVC.Name) != null;
                                if (foundInPS)
                                {
                                    var paired = el.Patient.GetType().GetProperty(PVC.Name);
                                    var sourcePair = el.Patient.GetType().GetProperty(paired.Name).GetValue(el.Patient);
                                    if (source == null && sourcePair != null && PVC.CanWrite)
                                    {
                                        PVC.SetValue(foundData.Patient, sourcePair);
                                    }
                                }
                            }
                        }
                    }

                    return foundData;
                }
                else
                {
                    return foundData;
                }
            }
            catch
            {
                // Any exception, including from the lookup, returns the call with whatever was
                // copied before it.
                return foundData;
            }
        }
        #endregion logic to get External Data
    }
}
