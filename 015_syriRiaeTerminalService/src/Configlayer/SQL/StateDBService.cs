/*
 * Keeps service state in a local database through Entity Framework, opening a new StateDBContext
 * for each call. It stores per-day ad hoc appointment counts, registered clients, live-monitor
 * waiting-room and user-message entries, room translations and web-push registrations. Init must
 * run first: it applies pending migrations, removes ad hoc rows from other days and starts a
 * ten-second timer. Once a data layer has been set, that timer copies room names and walk
 * descriptions into the translation table for each active environment. ResolveRoomTranslation runs
 * five steps in order, from missing room IDs through names and keys to per-language texts whose
 * {placeholders} are filled by reflection. Static lock objects guard client, live-monitor,
 * translation and web-push updates, and each live-monitor write notifies the registered callback.
 */
using syriRia.eTerminalService.Configlayer.SQL.Model;
using syriRia.eTerminalService.Core.Model;
using syriRia.eTerminalService.Core.Model.LiveMonitor;
using syriRia.eTerminalService.Datalayer.External;
using syriRia.eTerminalService.ExternalAPI;
using syriRia.eTerminalService.ExternalAPI.Term;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Timers;

namespace syriRia.eTerminalService.Configlayer.SQL
{
    /// <summary>
    /// StateDB Service
    /// </summary>
    public class StateDBService : IStateDBServiceAdhoc, IStateDBServiceBase, IStateDBServiceTranslations, IStateDBServiceLiveMonitor, IStateDBServiceClients, IStateDBServiceWebPush
    {
        /// <summary>
        /// Static, so every instance shares it. AddOrUpdateClient holds it across the lookup and
        /// the save, so two concurrent registrations for one identifier cannot both see no row and
        /// both insert.
        /// </summary>
        private static object mClientSync = new object();
        /// <summary>
        /// Held by every live-monitor read and write, including the callback invocation after each
        /// save. Writers triggered from timers or background threads therefore never interleave
        /// with readers building a list.
        /// </summary>
        private static object mLiveMonSync = new object();
        /// <summary>
        /// Guards both the table wipe in SetDatalayer and the timer-driven refresh in
        /// CreateRoomTranslationDictionaryIfNeeded, so switching the data layer cannot run in the
        /// middle of a refresh.
        /// </summary>
        private static object mTranslationsSync = new object();
        private readonly ILogger<StateDBService> _Logger;
        /// <summary>
        /// Used only by the lazy _Config getter to fetch the department configuration layer on
        /// first use.
        /// </summary>
        private readonly IServiceProvider _ServiceProvider;
        private static object mWebPushSync = new object();

        /// <summary>
        /// Returned by GetDBTranslationLastSyncState for any environment whose stored room
        /// translations have not changed since the service started.
        /// </summary>
        private DateTime mServiceStartupTime;

        /// <summary>
        /// Holds a single subscriber: RegisterLiveStateChangedCallback replaces any earlier one,
        /// and while it is null the live-monitor writes notify nobody.
        /// </summary>
        private Action<eTLiveMonitorKind, string> mOnStatusChangedCallback;

        /// <summary>
        /// Backing field for _Config; stays null until the first access resolves it from the
        /// service provider.
        /// </summary>
        private IDepartmentsConfigDataLayer mConfig = null;
        /// <summary>
        /// Time of the last refresh attempt per environment ID, compared with that environment's
        /// UpdateRoomTranslationSourceTime to throttle refreshes. It is created on the first
        /// timer-driven refresh and stays null before that.
        /// </summary>
        private Dictionary<string, DateTime?> mLastUpdateCheck;
        /// <summary>
        /// Time at which a stored room translation last changed value, per environment ID.
        /// HandleUpdateEntry writes it and GetDBTranslationLastSyncState reads it.
        /// </summary>
        private Dictionary<string, DateTime?> mLastUpdated;
        /// <summary>
        /// Leading part of every room key built below; GetTranslationForRooms selects room rows by
        /// this prefix.
        /// </summary>
        private const string RoomTranslationPrefix = "xx_ROOM_xx";
        /// <summary>
        /// Type segment used by BuildRoomNameKey and BuildRoomWalkKey, so surgery and waiting rooms
        /// with the same ID get distinct keys.
        /// </summary>
        private const string RoomTypePrefix_Surgery = "sur";
        private const string RoomTypePrefix_Waiting = "wai";
        /// <summary>
        /// Data layer the room translations are read from. It is set only through SetDatalayer, and
        /// the timer refresh does nothing while it is null.
        /// </summary>
        private DataLayerExt _DataLayerExt;
        /// <summary>
        /// Created once by InitTranslationUpdateTimerIF; later calls only restart it.
        /// </summary>
        private System.Timers.Timer mTranslationUpdateWatchTimer;

        /// <summary>
        /// Reset Adhoc DB
        /// </summary>
        public void ResetAdhocDBAfterRestart()
        {
            // Keeps only rows whose date part equals today's local date; rows from earlier days
            // and any future-dated rows are deleted. A restart later in the same day therefore
            // keeps today's counts.
            using (var context = new StateDBContext())
            {
                var oldDates = context.AdhocState.Where(x => x.Date.Date != DateTime.Now.Date);
                context.AdhocState.RemoveRange(oldDates);
                context.SaveChanges();
            }
        }

        /// <summary>
        /// Add Adhoc Appointment for Date
        /// </summary>
        /// <param name="environmentID"></param>
        /// <param name="date"></param>
        /// <returns></returns>
        public bool AddAdhocAppointmentsForDay(string environmentID, DateTime date)
        {
            // Inserts one row per call with no duplicate check, and each row counts as one ad hoc
            // appointment in GetCurrentAdhocAppointmentsPerDay. Returns true when SaveChanges
            // reports at least one written row.
            using (var context = new StateDBContext())
            {
                context.Add(new AdhocCreateState()
                {
                    EnvironmentID = environmentID,
                    Date = date
                });

                return context.SaveChanges() != 0;
            }
        }


        /// <summary>
        /// Get Adhoc Apointments created per day 
        /// </summary>
        /// <param name="environmentID"></param>
        /// <param name="date"></param>
        /// <returns></returns>
        public int GetCurrentAdhocAppointmentsPerDay(string environmentID, DateTime date)
        {
            using (var context = new StateDBContext())
            {
                // Compares only the date part, so rows added at different hours of the same day
                // all count. For example, three calls to AddAdhocAppointmentsForDay for one
                // environment in one day give 3.
                return context.AdhocState.Where(x => x.Date.Date == date.Date && x.EnvironmentID == environmentID).Count();
            }
        }

        /// <summary>
        /// Ctor
        /// </summary>
        /// <param name="logger"></param>
        public StateDBService(ILogger<StateDBService> logger, IServiceProvider serviceProvider)
        {
            // The startup time captured here is the fallback sync time for environments without
            // translation changes.
            _Logger = logger;
            _ServiceProvider = serviceProvider;
            mServiceStartupTime = DateTime.Now;
        }

        /// <summary>
        /// Init
        /// </summary>
        public void Init()
        {
            using (var context = new StateDBContext())
            {
                // The pending list is used only for logging; Migrate below applies whatever is
                // pending regardless of the count.
                var pending = context.Database.GetPendingMigrations();
                if (pending != null && pending.Count() > 0)
                {   // Any pending migrations?
                    _Logger.LogInformation($"[SQL] Apply pending migrations: {Environment.NewLine} {string.Join(Environment.NewLine, pending)}");
                }

                // Migration runs before the ad hoc cleanup so that its query meets the current
                // schema; the translation timer is started only after both have finished.
                context.Database.Migrate();

                // remove all adhoc appointments from previous days
                ResetAdhocDBAfterRestart();
            }

            // Init Translations
            InitTranslationUpdateTimerIF();
        }


        /// <summary>
        /// Add or Update a Client in State DB to preserve device registrations across service restarts
        /// </summary>
        /// <param name="client"></param>
        /// <returns></returns>
        public bool AddOrUpdateClient(eTClient client)
        {
            // Every client write goes through this lock, so at most one lookup-then-save on
            // ClientState runs at a time.
            lock (mClientSync)
            {
                using (var context = new StateDBContext())
                {
                    // A null client ID becomes an empty key, so all clients without an ID share
                    // one row.
                    var uniqueItemKey = client.eTerminalClientID ?? "";
                    // RegisterTimeStamp is set only when a new row is created. An existing row
                    // keeps its first registration time, while LastRegisterTimeStamp below moves
                    // forward on every call.
                    var dbClient = context.ClientState.Where(x => x.ClientIdentifier == uniqueItemKey).FirstOrDefault() ?? new ClientState()
                    {
                        RegisterTimeStamp = DateTime.Now
                    };

                    dbClient.ClientIdentifier = uniqueItemKey;
                    dbClient.ClientType = (int)client.Type;
                    dbClient.LastRegisterTimeStamp = DateTime.Now;
                    dbClient.DisplayName = client.DisplayName;

                    // An entity with ID 0 was not loaded from the database, so it is added as a
                    // new row; loaded rows are marked as updated instead.
                    if (dbClient.ID == 0)
                    {
                        context.Add(dbClient);
                    }
                    else
                    {
                        context.Update(dbClient);
                    }

                    // True when at least one row was written.
                    return context.SaveChanges() != 0;
                }
            }
        }

        /// <summary>
        /// Get all persistent Clients
        /// </summary>
        /// <param name="clientType"></param>
        /// <returns></returns>
        public IEnumerable<eTClient> GetClients(eTDeviceClientType clientType = eTDeviceClientType.All)
        {
            using (var context = new StateDBContext())
            {
                // The query stays an IQueryable, so the optional type filter and the projection
                // below are translated to SQL rather than run in memory.
                IQueryable<ClientState> query = context.ClientState.AsQueryable();

                // All means no type filter, so every client is returned.
                if (clientType != eTDeviceClientType.All)
                    query = query.Where(x => x.ClientType == (int)clientType);

                // ToList runs the query while the context is still open; returning the deferred
                // query would fail once the using block disposes the context.
                var resultList = query.Select(x => new eTClient()
                {
                    eTerminalClientID = x.ClientIdentifier,
                    DisplayName = x.DisplayName,
                    Type = (eTDeviceClientType)x.ClientType,
                    LastTimeConnected = x.LastRegisterTimeStamp
                }).ToList();

                return resultList;
            }
        }

        #region Implementation IStateDBServiceLive

        /// <summary>
        /// Regisiter OnStatusChange Callback function
        /// </summary>
        /// <param name="onStatusChangedCallback"></param>
        public void RegisterLiveStateChangedCallback(Action<eTLiveMonitorKind, string> onStatusChangedCallback)
        {
            // Assignment replaces any earlier callback rather than adding to it. The callback is
            // called under mLiveMonSync after each live-monitor save, with the list kind and
            // environment ID.
            mOnStatusChangedCallback = onStatusChangedCallback;
        }

        /// <summary>
        /// add or update a waiting room entry
        /// </summary>
        /// <param name="envID"></param>
        /// <param name="departmentID"></param>
        /// <param name="result"></param>
        /// <param name="status"></param>
        public void AddOrUpdateWaitingRoomEntry(string envID, string departmentID, eTWaitingRoomPatientEntry result, eTLiveMonitorPatientWaitingRoomStatus status = eTLiveMonitorPatientWaitingRoomStatus.Waiting)
        {
            lock (mLiveMonSync)  // Because of possible background callbacks (Timer etc.)
            {
                using (var context = new StateDBContext())
                {
                    // The key combines the day, environment, department, appointment ID and
                    // patient ID. A repeat report for the same appointment and patient on the same
                    // day updates the same row, while the next day creates a new one. Missing
                    // appointment or patient IDs leave their segments empty.
                    string uniqueItemKey = $"{DateTime.Now.ToString("ddMMyyyy")}:{envID}:{departmentID}:{result?.AppointmentID}:{result?.Patient?.ID}";
                    // When no row has this key, a fresh entity with ID 0 is created and inserted
                    // below.
                    var dbresult = context.LiveMonitorWaitingRoomState.Where(x => x.ItemKey == uniqueItemKey).FirstOrDefault() ?? new LiveMonitorWaitingRoomState();

                    dbresult.ItemKey = uniqueItemKey;
                    dbresult.EnvironmentID = envID;
                    dbresult.DepartmentID = departmentID;
                    // CreationDate is overwritten on every update, so the today filter in
                    // GetTodayLiveMonitorData sees the time of the latest report.
                    dbresult.CreationDate = DateTime.Now;
                    {
                        dbresult.ExternalAppointmentID = result?.AppointmentID;
                        // True only when the patient flag is explicitly true; a missing patient
                        // gives false.
                        dbresult.NeedsPatientCard = result?.Patient?.PVSNeedsCard == true;
                        dbresult.ExternalPatientID = result?.Patient?.ID; // Key for upd. card state
                        dbresult.PatientDisplayName = result?.Patient?.GetFullName(eTSmartTVPatientRenderMode.ModeC_PreName_Full_Name_Full);
                        dbresult.ExternalWaitingRoomID = result?.WaitingRoomID;
                        dbresult.WaitingRoomDisplayName = result?.WaitingRoomName;

                        // Neue Felder
                        dbresult.Status = status;

                        // Without separate metadata the whole entry is serialized. In both
                        // branches the assembly-qualified type name is stored beside the JSON, so
                        // CreateResult can hand readers a Type to deserialize with.
                        if (result.MetaData == null)
                        {
                            dbresult.MetaDataTypeAssemblyQualifiedName = result.GetType().AssemblyQualifiedName;
                            dbresult.MetaDataJson = JsonConvert.SerializeObject(result);
                        }
                        else
                        {
                            dbresult.MetaDataTypeAssemblyQualifiedName = result.MetaData.GetType().AssemblyQualifiedName;
                            dbresult.MetaDataJson = JsonConvert.SerializeObject(result.MetaData);
                        }

                        if (dbresult.ID == 0)
                        {
                            context.Add(dbresult);
                        }
                        else
                        {
                            context.Update(dbresult);
                        }

                        context.SaveChanges();

                        // The kind passed to the callback depends on the card flag: entries that
                        // need a patient card signal the filtered list, and all others signal the
                        // full waiting-room list.
                        mOnStatusChangedCallback?.Invoke(dbresult.NeedsPatientCard ? eTLiveMonitorKind.WaitingRoomList_Filter_PatientCardMissing : eTLiveMonitorKind.WaitingRoomList, envID);
                    }
                }
            }
        }

        /// <summary>
        /// update UserMessages
        /// </summary>
        /// <param name="itemKey"></param>
        /// <param name="newStatus"></param>
        public void UpdateUserMessagesStatus(string itemKey, eTLiveMonitorUserMessageTaskStatus newStatus)
        {
            lock (mLiveMonSync)  // Because of possible background callbacks (Timer etc.)
            {
                using (var context = new StateDBContext())
                {
                    // An unknown item key changes nothing and raises no callback.
                    var entry = context.LiveMonitorUserMessagesState.Where(x => x.ItemKey == itemKey).FirstOrDefault();
                    if (entry != null)
                    {
                        entry.Status = newStatus;

                        context.Update(entry);
                        context.SaveChanges();

                        // The environment passed to the callback comes from the stored row, since
                        // this method receives no environment ID.
                        mOnStatusChangedCallback?.Invoke(eTLiveMonitorKind.PatientMessagesList, entry.EnvironmentID);
                    }
                }
            }
        }

        /// <summary>
        /// add new usermessages
        /// </summary>
        /// <param name="envID"></param>
        /// <param name="departmentID"></param>
        /// <param name="result"></param>
        public void AddUserMessagesEntry(string envID, string departmentID, eTInfoMessageResult result)
        {
            lock (mLiveMonSync)  // Because of possible background callbacks (Timer etc.)
            {
                using (var context = new StateDBContext())
                {
                    // The key includes hours, minutes and seconds. Two reports with the same
                    // message, appointment and patient within one second hit the same row and
                    // reset it; otherwise every call adds a new row.
                    string uniqueItemKey = $"{DateTime.Now.ToString("ddMMyyyy-HHmmss")}:{envID}:{departmentID}:{result?.Message?.Message?.MessageIdentifier}:{result?.Message?.AppointmentID}:{result?.Message?.Patient?.ID}";
                    var dbresult = context.LiveMonitorUserMessagesState.Where(x => x.ItemKey == uniqueItemKey).FirstOrDefault() ?? new LiveMonitorUserMessagesState();

                    dbresult.ItemKey = uniqueItemKey;
                    dbresult.EnvironmentID = envID;
                    dbresult.DepartmentID = departmentID;
                    dbresult.CreationDate = DateTime.Now;
                    {
                        dbresult.ExternalPatientID = result?.Message?.Patient?.ID;
                        dbresult.ExternalAppointmentID = result?.Message?.AppointmentID;
                        dbresult.Message = result?.Message?.Message?.Message;
                        dbresult.MessageCategoryKey = result?.Message?.Message?.MessageIdentifier;
                        dbresult.PatientDisplayName = result?.Message?.Patient?.GetFullName(eTSmartTVPatientRenderMode.ModeC_PreName_Full_Name_Full);
                        // Status is set to Open on every write, so a message whose key repeats
                        // within the same second loses any status set by UpdateUserMessagesStatus.
                        dbresult.Status = eTLiveMonitorUserMessageTaskStatus.Open;

                        if (dbresult.ID == 0)
                        {
                            context.Add(dbresult);
                        }
                        else
                        {
                            context.Update(dbresult);
                        }

                        context.SaveChanges();

                        mOnStatusChangedCallback?.Invoke(eTLiveMonitorKind.PatientMessagesList, envID);
                    }
                }
            }
        }

        /// <summary>
        /// Get Live Monitor Entry By Key
        /// </summary>
        /// <param name="itemKey"></param>
        /// <param name="kind"></param>
        /// <param name="envID"></param>
        /// <param name="resolveTranslation"></param>
        /// <returns></returns>
        public eTLiveMonitorDataEntry GetEntry(string itemKey, string envID, eTLiveMonitorKind kind, Func<eTLiveMonitorKind, string, string, string> resolveTranslation)
        {
            eTLiveMonitorDataEntry result = null;
            lock (mLiveMonSync)  // Because of possible background callbacks (Timer etc.)
            {
                using (var context = new StateDBContext())
                {
                    // Both state entity types implement ILivemonitorFilterHelper, so the ItemKey,
                    // EnvironmentID and CreationDate filters below can be written once for either
                    // table.
                    IQueryable<ILivemonitorFilterHelper> querybuilder;

                    // The two waiting-room kinds read the waiting-room table, the card-missing
                    // kind only rows with NeedsPatientCard set; every other kind reads the
                    // user-message table.
                    if (kind == eTLiveMonitorKind.WaitingRoomList || kind == eTLiveMonitorKind.WaitingRoomList_Filter_PatientCardMissing)
                    {
                        if (kind == eTLiveMonitorKind.WaitingRoomList_Filter_PatientCardMissing)
                            querybuilder = context.LiveMonitorWaitingRoomState.Where(x => x.NeedsPatientCard == true);
                        else
                            querybuilder = context.LiveMonitorWaitingRoomState;
                    }
                    else
                    {
                        querybuilder = context.LiveMonitorUserMessagesState;
                    }

                    // The environment ID is not filtered here; it is only passed to CreateResult
                    // for the translation callback.
                    querybuilder = querybuilder.Where(x => x.ItemKey == itemKey);

                    var querylistbuilder = CreateResult(kind, envID, resolveTranslation, querybuilder);
                    // CreateResult loads the matching rows inside the open context. The result is
                    // null when the key is unknown or, for the card-missing kind, when the row
                    // does not need a card.
                    result = querylistbuilder.FirstOrDefault();
                }
            }

            return result;
        }

        /// <summary>
        /// Get Live Monitor Data only for today
        /// </summary>
        /// <param name="kind"></param>
        /// <param name="envID"></param>
        /// <param name="resolveTranslation"></param>
        /// <returns></returns>
        public IEnumerable<eTLiveMonitorDataEntry> GetTodayLiveMonitorData(eTLiveMonitorKind kind, string envID, Func<eTLiveMonitorKind, string, string, string> resolveTranslation)
        {
            IEnumerable<eTLiveMonitorDataEntry> result = null;
            lock (mLiveMonSync)  // Because of possible background callbacks (Timer etc.)
            {
                using (var context = new StateDBContext())
                {
                    IQueryable<ILivemonitorFilterHelper> querybuilder;

                    if (kind == eTLiveMonitorKind.WaitingRoomList || kind == eTLiveMonitorKind.WaitingRoomList_Filter_PatientCardMissing)
                    {
                        if (kind == eTLiveMonitorKind.WaitingRoomList_Filter_PatientCardMissing)
                            querybuilder = context.LiveMonitorWaitingRoomState.Where(x => x.NeedsPatientCard == true);
                        else
                            querybuilder = context.LiveMonitorWaitingRoomState;
                    }
                    else
                    {
                        querybuilder = context.LiveMonitorUserMessagesState;
                    }

                    // Uses the server's local date, so an entry last written before midnight drops
                    // out of the list on the following day.
                    querybuilder = querybuilder.Where(x => x.EnvironmentID == envID).Where(x => x.CreationDate.Date == DateTime.Now.Date);

                    // The rows are loaded before the context closes, but the projection returned
                    // by CreateResult is deferred. For user messages resolveTranslation therefore
                    // runs each time the caller enumerates the result, outside the lock.
                    result = CreateResult(kind, envID, resolveTranslation, querybuilder);
                }
            }

            return result;
        }

        private IEnumerable<eTLiveMonitorDataEntry> CreateResult(eTLiveMonitorKind kind, string envID, Func<eTLiveMonitorKind, string, string, string> resolveTranslation, IQueryable<ILivemonitorFilterHelper> query)
        {
            IEnumerable<eTLiveMonitorDataEntry> result;
            if (kind == eTLiveMonitorKind.WaitingRoomList || kind == eTLiveMonitorKind.WaitingRoomList_Filter_PatientCardMissing)
            {
                // Cast and ToList execute the query while the context is alive; the Select that
                // follows is plain LINQ over the loaded list.
                List<LiveMonitorWaitingRoomState> dbresults = query.Cast<LiveMonitorWaitingRoomState>().ToList();
                // MetaDataType is rebuilt with Type.GetType from the stored assembly-qualified
                // name. It is null when the name is empty or the type cannot be loaded, and
                // StatusType tells consumers which enum the integer Status belongs to.
                result = dbresults.Select(x => new eTLiveMonitorDataEntry()
                {
                    ID = x.ID,
                    ItemKey = x.ItemKey,
                    CreationDate = x.CreationDate,
                    EnvironmentID = x.EnvironmentID,
                    DepartmentID = x.DepartmentID,
                    ExternalAppointmentID = x.ExternalAppointmentID,
                    ExternalPatientID = x.ExternalPatientID,
                    ExternalWaitingRoomID = x.ExternalWaitingRoomID,
                    NeedsPatientCard = x.NeedsPatientCard,
                    PatientDisplayName = x.PatientDisplayName,
                    WaitingRoomDisplayName = x.WaitingRoomDisplayName,
                    MetaDataType = string.IsNullOrEmpty(x.MetaDataTypeAssemblyQualifiedName) == false ? Type.GetType(x.MetaDataTypeAssemblyQualifiedName) : null,
                    MetaDataJson = x.MetaDataJson,
                    StatusType = x.Status.GetType(),
                    Status = (int)x.Status
                });
            }
            else
            {
                List<LiveMonitorUserMessagesState> dbresults = query.Cast<LiveMonitorUserMessagesState>().ToList();
                // The category display name comes from resolveTranslation called with the kind,
                // the environment ID and the stored category key, once per element each time the
                // result is enumerated.
                result = dbresults.Select(x => new eTLiveMonitorDataEntry()
                {
                    ID = x.ID,
                    ItemKey = x.ItemKey,
                    CreationDate = x.CreationDate,
                    EnvironmentID = x.EnvironmentID,
                    DepartmentID = x.DepartmentID,
                    ExternalAppointmentID = x.ExternalAppointmentID,
                    ExternalPatientID = x.ExternalPatientID,
                    PatientDisplayName = x.PatientDisplayName,
                    UserMessage = x.Message,
                    UserMessageCategoryDisplayName = resolveTranslation.Invoke(kind, envID, x.MessageCategoryKey),
                    UserMessageCategoryKey = x.MessageCategoryKey,
                    StatusType = x.Status.GetType(),
                    Status = (int)x.Status
                });
            }

            return result;
        }

        #endregion Implementation IStateDBServiceLive

        #region Translations

        /// <summary>
        /// Externe Config
        /// </summary>
        private IDepartmentsConfigDataLayer _Config
        {
            get
            {
                // Resolved once from the service provider and cached. If the service is not
                // registered, GetService returns null and the lookup is retried on the next
                // access.
                if (mConfig == null)
                {
                    mConfig = _ServiceProvider.GetService<IDepartmentsConfigDataLayer>();
                }

                return mConfig;
            }
        }


        PluginSubTypeEnum CurrentPluginSubType
        {
            get
            {
                // Reports None while no data layer has been set, so the KIEFERREFERRAL special
                // cases apply only after SetDatalayer.
                if (_DataLayerExt != null)
                {
                    return _DataLayerExt.TermPluginSubType;
                }
                else
                {
                    return PluginSubTypeEnum.None;
                }
            }
        }



        /// <summary>
        /// Actual data layer per environment
        /// </summary>
        /// <param name="dataLayerExt"></param>
        public void SetDatalayer(DataLayerExt dataLayerExt)
        {
            // Only a non-null layer different from the current one triggers the switch. Passing
            // null or the same layer changes nothing, which is why ResolveRoomTranslation and the
            // refresh can call this on every run.
            if (dataLayerExt != null && _DataLayerExt != dataLayerExt)
            {
                _DataLayerExt = dataLayerExt;

                lock (mTranslationsSync)
                {
                    using (var db = new StateDBContext())
                    {
                        // Translation Entries vrom last env will be deleted.
                        db.TranslationState.RemoveRange(db.TranslationState);
                        // The whole table is emptied for all environments. Because
                        // mLastUpdateCheck is kept, each environment is refilled by the timer only
                        // after its UpdateRoomTranslationSourceTime has elapsed since its last
                        // check.
                        db.SaveChanges();
                    }
                }
            }
        }

        /// <summary>
        /// Get last sync time of database translation state
        /// </summary>
        /// <param name="environmentID"></param>
        /// <returns></returns>
        public DateTime GetDBTranslationLastSyncState(string environmentID)
        {
            DateTime? result;
            result = null;
            // The out value stays null when the dictionary is not yet created or has no entry for
            // the environment.
            mLastUpdated?.TryGetValue(environmentID, out result);
            // Falls back to the service start time in that case, so callers always get a concrete
            // timestamp.
            return result.GetValueOrDefault(mServiceStartupTime);
        }

        /// <summary>
        /// Get Room Translation
        /// </summary>
        /// <param name="environmentID"></param>
        /// <param name="langCode">Language Code for Translation</param>
        /// <param name="dataLayerExt"></param>
        /// <returns></returns>
        public eTLanguageTranslation GetTranslationForRooms(string environmentID, string langCode, DataLayerExt dataLayerExt = null)
        {
            // An empty language code returns an empty dictionary with LanguageCode left unset.
            if (string.IsNullOrEmpty(langCode))
                return new eTLanguageTranslation() { Translations = new Dictionary<string, string>() };

            // Default language of the environment, picked by TryGetLanguageCode; its room rows
            // decide which keys appear in the result.
            string defaultLangCode = TryGetLanguageCode(environmentID);
            eTLanguageTranslation result = new eTLanguageTranslation();
            result.LanguageCode = langCode;
            result.Translations = new Dictionary<string, string>();

            using (var context = new StateDBContext())
            {
                // Both queries are deferred. The default rows are enumerated once, and the
                // requested-language query runs again for each default row through the Where
                // below.
                var defaultResults = context.TranslationState.Where(x =>
                    x.EnvironmentID == environmentID &&
                    x.LanguageCode == defaultLangCode &&
                    x.TranslationKey.StartsWith(RoomTranslationPrefix)
                );

                var results = context.TranslationState.Where(x =>
                    x.EnvironmentID == environmentID &&
                    x.LanguageCode == langCode &&
                    x.TranslationKey.StartsWith(RoomTranslationPrefix)
                );

                foreach (var defaultResult in defaultResults)
                {
                    // The requested language wins where it has a row, and the default text fills
                    // the gaps. If the default has the name keys of rooms 1 and 2 but the
                    // requested language only room 1, the result holds room 1 translated and room
                    // 2 in the default language; keys found only in the requested language are
                    // left out.
                    var foundResult = results.Where(x => x.TranslationKey == defaultResult.TranslationKey).FirstOrDefault() ?? defaultResult;
                    if (foundResult != null && string.IsNullOrEmpty(foundResult.TranslationKey) == false)
                    {
                        // Guards against several default rows with one key, where the last one
                        // wins instead of Add throwing.
                        if (result.Translations.ContainsKey(foundResult.TranslationKey))
                        {
                            result.Translations[foundResult.TranslationKey] = foundResult.Translation;
                        }
                        else
                        {
                            result.Translations.Add(foundResult.TranslationKey, foundResult.Translation);
                        }
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Resolve Translation
        /// </summary>
        /// <param name="helper"></param>
        /// <param name="dataLayerExt"></param>
        /// <returns></returns>
        public eTTranslationHelperResult ResolveRoomTranslation(eTTranslationHelper helper, DataLayerExt dataLayerExt = null)
        {
            // The data layer is switched first because a switch wipes the translation table, which
            // the following steps read.
            SetDatalayer(dataLayerExt);


            // Step 1 fills only the missing surgery or waiting room ID from the best-matching
            // configured mapping and returns that mapping for the later steps.
            helper = Step01_ResolveMissingRoomIds(helper, out var bestMappingRoom);

            // Wenn Kiefer - verwende nur Info aus dem VO für die Bezeichnungen 
            if (CurrentPluginSubType == PluginSubTypeEnum.KIEFERREFERRAL)
            {
                // For KIEFERREFERRAL the mapping is discarded, so room names come only from the
                // helper and the stored name translations.
                bestMappingRoom = null;
            }



            helper = Step02_ResolveRoomNames(helper, ref bestMappingRoom);

            // Wenn Kiefer - verwende nur Info aus dem VO für die Bezeichnungen 
            if (CurrentPluginSubType == PluginSubTypeEnum.KIEFERREFERRAL)
            {
                // Discarding it again keeps step 3 from taking description keys out of a
                // configured mapping for KIEFERREFERRAL.
                bestMappingRoom = null;
            }



            eTTranslationHelperResult result = Step03_ResolveTranslationKeys(helper, ref bestMappingRoom);

            // Wenn Kiefer - verwende nur Info aus dem VO für die Bezeichnungen 
            if (CurrentPluginSubType == PluginSubTypeEnum.KIEFERREFERRAL)
            {
                bestMappingRoom = null;
            }



            result = Step04_FillTranslations(helper, result); // Vor Step 5 ausführen, da PhysicianName und ExaminationName enthalten sein können!
            // Step 5 adds the patient card information texts per language. Steps 4 and 5 each
            // build their own placeholder source from the room names resolved in step 2.
            result = Step05_FillTranslations_Others(helper, result);

            return result;
        }

        /// <summary>
        /// Get Room Walk Translation Key
        /// </summary>
        /// <param name="kind"></param>
        /// <param name="roomID"></param>
        /// <returns></returns>
        public string GetRoomWalkTranslationKey(eTRoomKind kind, string roomID)
        {
            // Room kinds other than surgery and waiting room return an empty string.
            string translationKey = string.Empty;

            switch (kind)
            {
                case eTRoomKind.SurgeryRoom:
                    translationKey = BuildRoomWalkKey(RoomTypePrefix_Surgery, roomID);
                    break;
                case eTRoomKind.WaitingRoom:
                    translationKey = BuildRoomWalkKey(RoomTypePrefix_Waiting, roomID);
                    break;
            }

            return translationKey;
        }

        private void CreateRoomTranslationDictionaryIfNeeded(DataLayerExt dataLayerExt = null)
        {
            // Same switch-and-wipe rule as in ResolveRoomTranslation; the timer passes the current
            // layer, so this normally changes nothing.
            SetDatalayer(dataLayerExt);

            lock (mTranslationsSync)
            {
                // Each active environment is throttled on its own, so one environment can refresh
                // while another is skipped in the same run.
                var allenvkeys = _Config.GetAllActiveEnvironments();
                // Environment Schleife

                foreach (var env_it in allenvkeys)
                {
                    var envid = env_it.EnvironmentID;
                    var deptid = _Config.ResolveDepartmentID(envid);

                    // Minimum time between two refreshes of this environment's room translations.
                    TimeSpan updateRoomTranslationSourceTime = _Config.GetEnvUIConfig(envid).UpdateRoomTranslationSourceTime;

                    // Both dictionaries are created here, before Process and HandleUpdateEntry
                    // write into mLastUpdated.
                    if (mLastUpdateCheck == null)
                    {
                        mLastUpdateCheck = new Dictionary<string, DateTime?>();
                    }
                    if (mLastUpdated == null)
                    {
                        mLastUpdated = new Dictionary<string, DateTime?>();
                    }


                    if (mLastUpdateCheck.ContainsKey(envid) == true)
                    {
                        // Skips the environment while the time since its last check does not
                        // exceed the interval. With a five-minute interval and a check three
                        // minutes ago it is skipped; after six minutes it refreshes, and an
                        // environment never checked before always refreshes.
                        if (updateRoomTranslationSourceTime.TotalMilliseconds >= (DateTime.Now - mLastUpdateCheck[envid].Value).TotalMilliseconds)
                        {
                            continue;
                        }
                    }

                    // The check time is recorded before the work starts, so a refresh that throws
                    // still waits out the full interval before the next attempt.
                    if (mLastUpdateCheck.ContainsKey(envid) == false)
                    {
                        mLastUpdateCheck.Add(envid, DateTime.Now);
                    }
                    else
                    {
                        mLastUpdateCheck[envid] = DateTime.Now;
                    }




                    // nur für den Default der env. die Source übersetzung ziehen (entweder call über den Host oder via InternalAPI)
                    var defaultLangCode = TryGetLanguageCode(envid);

                    // Room names are stored only under the environment's default language, while
                    // walk descriptions are stored under each language code the room supplies.
                    using (var context = new StateDBContext())
                    {
                        // Waitingrooms
                        var wrooms = _DataLayerExt.GetWaitingRooms(deptid);
                        // Process only stages changes on the context; the single SaveChanges after
                        // both room types commits waiting and surgery rooms together.
                        Process(context, envid, defaultLangCode, RoomTypePrefix_Waiting, wrooms);

                        // Surgeryrooms
                        var srooms = _DataLayerExt.GetSurgeryRooms(deptid);
                        Process(context, envid, defaultLangCode, RoomTypePrefix_Surgery, srooms);

                        // Save
                        context.SaveChanges();
                    }

                    // Waits 50 ms between environments while still holding mTranslationsSync, so a
                    // refresh over n environments blocks SetDatalayer for at least n × 50 ms.
                    System.Threading.Thread.Sleep(50);
                }
            }
        }

        private void Process(StateDBContext dbContext, string environmentID, string defaultLangCode, string keyTypePrefix, IEnumerable<IRoom> rooms)
        {
            // A null room list is treated as empty.
            foreach (var room in rooms ?? Enumerable.Empty<IRoom>())
            {
                // For a waiting room with ID 12 this gives "xx_ROOM_xx_wai_name_12" and
                // "xx_ROOM_xx_wai_walk_12".
                string keyName = BuildRoomNameKey(keyTypePrefix, room.RoomID);
                string keyWalk = BuildRoomWalkKey(keyTypePrefix, room.RoomID);

                // Name
                var dbEntryN = dbContext.TranslationState.Where(x =>
                        x.EnvironmentID == environmentID &&
                        x.LanguageCode == defaultLangCode &&
                        x.TranslationKey == keyName
                   ).FirstOrDefault();

                // HandleUpdateEntry decides whether the name row is inserted, removed or left as
                // it is.
                HandleUpdateEntry(dbContext, dbEntryN, environmentID, defaultLangCode, keyName, room.RoomName);


                // walk process, can be multiple
                if (room.RoomWalkDescription != null && room.RoomWalkDescription.Count > 0)
                {
                    foreach (var translation in room.RoomWalkDescription)
                    {
                        var dbEntryD = dbContext.TranslationState.Where(x =>
                             x.EnvironmentID == environmentID &&
                             x.LanguageCode == translation.Key &&
                             x.TranslationKey == keyWalk
                        ).FirstOrDefault();

                        HandleUpdateEntry(dbContext, dbEntryD, environmentID, translation.Key, keyWalk, translation.Value);
                    }
                }
            }
        }

        private string BuildRoomNameKey(string typePrefix, string roomID)
        {
            // The name key built here is also what Step02_ResolveRoomNames looks up, so both
            // places must keep the same format.
            return $"{RoomTranslationPrefix}_{typePrefix}_name_{roomID}";
        }
        private string BuildRoomWalkKey(string typePrefix, string roomID)
        {
            // The walk key doubles as the description translation key returned by
            // Step03_ResolveTranslationKeys and read again by TryGetEntrys in step 4.
            return $"{RoomTranslationPrefix}_{typePrefix}_walk_{roomID}";
        }


        private eTTranslationHelper Step01_ResolveMissingRoomIds(eTTranslationHelper helper, out eTEnvironmentRoomEntry bestMappingRoom)
        {
            // Stays null when both IDs are already present, and Step02_ResolveRoomNames then
            // searches for a mapping itself.
            bestMappingRoom = null;

            // A mapping is searched only when at least one ID is missing. It fills only the
            // missing IDs, so IDs the caller supplied are never replaced.
            if (string.IsNullOrEmpty(helper.SurgeryRoomID) || string.IsNullOrEmpty(helper.WaitingRoomID))
            {
                // find aproppriate surgery and/or waitingroom id 
                bestMappingRoom = GetBestConfigRoomMapping(helper, out var configRooms);

                if (bestMappingRoom != null)
                {
                    if (string.IsNullOrEmpty(helper.SurgeryRoomID))
                        helper.SurgeryRoomID = bestMappingRoom.SurgeryRoomID;

                    if (string.IsNullOrEmpty(helper.WaitingRoomID))
                        helper.WaitingRoomID = bestMappingRoom.WaitingRoomID;
                }
            }

            return helper;
        }

        private eTTranslationHelper Step02_ResolveRoomNames(eTTranslationHelper helper, ref eTEnvironmentRoomEntry bestMappingRoom)
        {
            // Searches again only when step 1 did not return a mapping, for example because both
            // IDs were already set, and never for KIEFERREFERRAL.
            if (bestMappingRoom == null && CurrentPluginSubType != PluginSubTypeEnum.KIEFERREFERRAL) // Wenn Kiefer - verwende nur Info aus dem VO für die Bezeichnungen 
                bestMappingRoom = GetBestConfigRoomMapping(helper, out var configRooms);

            if (bestMappingRoom != null)
            {
                // A non-empty name from the mapping overrides the name supplied in the helper.
                if (!string.IsNullOrEmpty(bestMappingRoom.SurgeryRoomName))
                    helper.SurgeryRoomName = bestMappingRoom.SurgeryRoomName;

                if (!string.IsNullOrEmpty(bestMappingRoom.WaitingRoomName))
                    helper.WaitingRoomName = bestMappingRoom.WaitingRoomName;
            }

            // Otherwise the stored name translation in the environment's default language is used,
            // looked up under the key built from the room ID; with no stored row the name becomes
            // null.
            if (string.IsNullOrEmpty(helper.SurgeryRoomName))
            {
                var key = BuildRoomNameKey(RoomTypePrefix_Surgery, helper.SurgeryRoomID);
                var sRoom = TryGetEntry(helper.EnvironmentID, key);
                helper.SurgeryRoomName = sRoom?.Translation;
            }

            if (string.IsNullOrEmpty(helper.WaitingRoomName))
            {
                var key = BuildRoomNameKey(RoomTypePrefix_Waiting, helper.WaitingRoomID);
                var wRoom = TryGetEntry(helper.EnvironmentID, key);
                helper.WaitingRoomName = wRoom?.Translation;
            }

            return helper;
        }

        private eTTranslationHelperResult Step03_ResolveTranslationKeys(eTTranslationHelper helper, ref eTEnvironmentRoomEntry bestMappingRoom)
        {
            // Copies the IDs and names resolved in steps 1 and 2 and passes the patient card key
            // through unchanged for step 5.
            eTTranslationHelperResult result = new eTTranslationHelperResult()
            {
                SurgeryRoomID = helper.SurgeryRoomID,
                WaitingRoomID = helper.WaitingRoomID,
                SurgeryRoomName = helper.SurgeryRoomName,
                WaitingRoomName  = helper.WaitingRoomName,
                PatientCardInformationTranslationKey = helper.PatientCardInformationTranslationKey
            };

            // no room available due to adhoc appintment or any kind of doctors visit to the waiting room.
            if (bestMappingRoom != null)
            {
                // Description keys from the mapping take priority over those found in the
                // database.
                if (string.IsNullOrEmpty(result.SurgeryRoomDescriptionTranslationKey))
                    result.SurgeryRoomDescriptionTranslationKey = bestMappingRoom.SurgeryRoomDescriptionTranslationKey;
                if (string.IsNullOrEmpty(result.WaitingRoomDescriptionTranslationKey))
                    result.WaitingRoomDescriptionTranslationKey = bestMappingRoom.WaitingRoomDescriptionTranslationKey;
            }

            // Otherwise the stored walk row in the default language is looked up, and its own key
            // becomes the description key only if the row exists.
            if (string.IsNullOrEmpty(result.SurgeryRoomDescriptionTranslationKey))
            {
                var key = BuildRoomWalkKey(RoomTypePrefix_Surgery, helper.SurgeryRoomID);
                var sRoom = TryGetEntry(helper.EnvironmentID, key);
                result.SurgeryRoomDescriptionTranslationKey = sRoom?.TranslationKey;
            }

            if (string.IsNullOrEmpty(result.WaitingRoomDescriptionTranslationKey))
            {
                var key = BuildRoomWalkKey(RoomTypePrefix_Waiting, helper.WaitingRoomID);
                var wRoom = TryGetEntry(helper.EnvironmentID, key);
                result.WaitingRoomDescriptionTranslationKey = wRoom?.TranslationKey;
            }


            #region Triaging
            // Last fallback: the first entry in the Default_SUR or Default_WR configuration scope
            // supplies the key that is still missing.
            if (string.IsNullOrEmpty(result.SurgeryRoomDescriptionTranslationKey) ||
                string.IsNullOrEmpty(result.WaitingRoomDescriptionTranslationKey))
            {
                if (string.IsNullOrEmpty(result.SurgeryRoomDescriptionTranslationKey))
                {
                    var element = _Config.GetEnvRoomsFromConfig(helper.EnvironmentID, eTRoomScope.Default_SUR).FirstOrDefault();
                    result.SurgeryRoomDescriptionTranslationKey = element?.SurgeryRoomDescriptionTranslationKey;
                }

                if (string.IsNullOrEmpty(result.WaitingRoomDescriptionTranslationKey))
                {
                    var element = _Config.GetEnvRoomsFromConfig(helper.EnvironmentID, eTRoomScope.Default_WR).FirstOrDefault();
                    result.WaitingRoomDescriptionTranslationKey = element?.WaitingRoomDescriptionTranslationKey;
                }
            }
            #endregion

            return result;
        }

        /// <summary>
        /// Placeholder source for ResolveTranslation: the inherited room names plus physician and
        /// examination names. The attributes let the placeholders {Physician} and {Examination}
        /// reach the properties named in them, next to the property names themselves.
        /// </summary>
        class TransMapper : eTEnvironmentRoomEntry
        {
            [TranslationSupport("PhysicianName", TranslationKey = "Physician")]
            public string PhysicianName { get; set; }
            [TranslationSupport("ExaminationName", TranslationKey = "Examination")]
            public string ExaminationName { get; set; }
        }

        private eTTranslationHelperResult Step04_FillTranslations(eTTranslationHelper helper, eTTranslationHelperResult translation)
        {
            // Lists are created here when missing, so the ContainsValidEntry checks and Adds below
            // always have a list to work on.
            if (translation.SurgeryRoomDescriptions == null)
            {
                translation.SurgeryRoomDescriptions = new List<KeyValuePair<string, string>>();
            }
            if (translation.WaitingRoomDescriptions == null)
            {
                translation.WaitingRoomDescriptions = new List<KeyValuePair<string, string>>();
            }

            // Loads every stored row for each description key across all environments and
            // languages; the loop below picks one per language.
            var surgeryRoomDescriptionEntries = TryGetEntrys(translation.SurgeryRoomDescriptionTranslationKey);
            var waitingRoomDescriptionEntries = TryGetEntrys(translation.WaitingRoomDescriptionTranslationKey);

            TransMapper transMapper = new TransMapper()
            {
                SurgeryRoomName = translation.SurgeryRoomName,
                WaitingRoomName = translation.WaitingRoomName,
                ExaminationName = helper.ExaminationName,
                PhysicianName = helper.PhysicianName
            };

            // Every supported language of the environment is filled, regardless of which language
            // the caller asked for.
            var supportedLangs = _Config.GetEnvCustomerInfo(helper.EnvironmentID).SupportedLanguages; // Default Sprache wird immer verwendet! Egal was mitgegeben wurde.
            foreach (var language in supportedLangs)
            {
                var envTranslation = _Config.GetEnvTranslationConfig(helper.EnvironmentID, language.LanguageCode);
                // Texts from the environment's translation configuration are tried first for each
                // language.
                var surgeryDesc = TryGetTranslationEntry(envTranslation, translation.SurgeryRoomDescriptionTranslationKey);
                var waitingDesc = TryGetTranslationEntry(envTranslation, translation.WaitingRoomDescriptionTranslationKey);

                // ContainsValidEntry stops a language from being added twice, so the database row
                // below is used only when configuration gave no non-empty text.
                if (!ContainsValidEntry(translation.SurgeryRoomDescriptions, language.LanguageCode) &&
                    !string.IsNullOrEmpty(surgeryDesc))
                {
                    translation.SurgeryRoomDescriptions.Add(new KeyValuePair<string, string>(language.LanguageCode, ResolveTranslation(transMapper, surgeryDesc)));
                }

                if (!ContainsValidEntry(translation.WaitingRoomDescriptions, language.LanguageCode) &&
                    !string.IsNullOrEmpty(waitingDesc))
                {
                    translation.WaitingRoomDescriptions.Add(new KeyValuePair<string, string>(language.LanguageCode, ResolveTranslation(transMapper, waitingDesc)));
                }

                if (!ContainsValidEntry(translation.SurgeryRoomDescriptions, language.LanguageCode))
                {
                    // The first stored row with this language code is used; the rows come from
                    // TryGetEntrys, which filters by key only.
                    var dbentry = surgeryRoomDescriptionEntries.Where(x => x.LanguageCode == language.LanguageCode).FirstOrDefault();
                    if (dbentry != null)
                    {
                        translation.SurgeryRoomDescriptions.Add(new KeyValuePair<string, string>(language.LanguageCode, ResolveTranslation(transMapper, dbentry.Translation)));
                    }
                }
                if (!ContainsValidEntry(translation.WaitingRoomDescriptions, language.LanguageCode))
                {
                    var dbentry = waitingRoomDescriptionEntries.Where(x => x.LanguageCode == language.LanguageCode).FirstOrDefault();
                    if (dbentry != null)
                    {
                        translation.WaitingRoomDescriptions.Add(new KeyValuePair<string, string>(language.LanguageCode, ResolveTranslation(transMapper, dbentry.Translation)));
                    }
                }
            }

            return translation;
        }

        private eTTranslationHelperResult Step05_FillTranslations_Others(eTTranslationHelper helper, eTTranslationHelperResult translation)
        {
            // Built separately from step 4 with the same names, so placeholders in the card texts
            // resolve the same way.
            TransMapper transMapper = new TransMapper()
            {
                SurgeryRoomName = translation.SurgeryRoomName,
                WaitingRoomName = translation.WaitingRoomName,
                ExaminationName = helper.ExaminationName,
                PhysicianName = helper.PhysicianName
            };

            // The list is created when missing, so callers get an empty list rather than null when
            // no texts are found.
            if (translation.PatientCardInformationTranslations == null)
            {
                translation.PatientCardInformationTranslations = new List<KeyValuePair<string, string>>();
            }

            var supportedLangs = _Config.GetEnvCustomerInfo(helper.EnvironmentID).SupportedLanguages; // Default Sprache wird immer verwendet! Egal was mitgegeben wurde.
            foreach (var language in supportedLangs)
            {
                var envTranslation = _Config.GetEnvTranslationConfig(helper.EnvironmentID, language.LanguageCode);

                // Without a card key the list stays empty. Only configuration texts are used here,
                // with no database fallback.
                if (!string.IsNullOrEmpty(translation.PatientCardInformationTranslationKey))
                {
                    var result = TryGetTranslationEntry(envTranslation, translation.PatientCardInformationTranslationKey);
                    if (!string.IsNullOrEmpty(result))
                    {
                        translation.PatientCardInformationTranslations.Add(new KeyValuePair<string, string>(language.LanguageCode, ResolveTranslation(transMapper, result)));
                    }
                }
            }

            return translation;
        }

        /// <summary>
        /// True only when the list holds a non-empty value under exactly this language code.
        /// </summary>
        private bool ContainsValidEntry(IEnumerable<KeyValuePair<string, string>> source, string langCode)
        {
            if (source == null)
                return false;

            var result = source.Where(x => x.Key == langCode && string.IsNullOrEmpty(x.Value) == false).Select(x => x.Value).FirstOrDefault();
            return string.IsNullOrEmpty(result) == false;
        }

        /// <summary>
        /// Try find a suitable room from mappings
        /// </summary>
        /// <param name="helper"></param>
        /// <param name="configRooms">all mappings from the configuration</param>
        /// <returns></returns>
        private eTEnvironmentRoomEntry GetBestConfigRoomMapping(eTTranslationHelper helper, out IEnumerable<eTEnvironmentRoomEntry> configRooms)
        {
            // Adhoc appointments are matched only against the Default_ADHOC room scope, all others against
            // All_Without_DEFAULTS.
            eTRoomScope scope = helper.IsAdhoc ? eTRoomScope.Default_ADHOC : eTRoomScope.All_Without_DEFAULTS;
            // Adhoc appointments are scored only against the Default_ADHOC mappings, all others
            // against All_Without_DEFAULTS.
            configRooms = _Config.GetEnvRoomsFromConfig(helper.EnvironmentID, scope);
            eTEnvironmentRoomEntry bestMappingRoom = null;

            // Beide fehlend, suche annäherend den peroper raum Tabellenleser
            // Gewichtungstabelle mit wie gut die Node trifft
            Dictionary<int, eTEnvironmentRoomEntry> pointsTable = new Dictionary<int, eTEnvironmentRoomEntry>();
            foreach (var rooms in configRooms)
            {
                // One point for each non-empty field that matches the helper: physician,
                // examination, surgery room and waiting room, so scores range from 0 to 4.
                int score = 0;
                if (!string.IsNullOrEmpty(rooms.PhysicianID) &&
                    !string.IsNullOrEmpty(helper.PhysicianID) &&
                    rooms.PhysicianID == helper.PhysicianID)
                {
                    ++score;
                }

                if (!string.IsNullOrEmpty(rooms.ExaminationID) &&
                   !string.IsNullOrEmpty(helper.ExaminationID) &&
                   rooms.ExaminationID == helper.ExaminationID)
                {
                    ++score;
                }

                if (!string.IsNullOrEmpty(rooms.SurgeryRoomID) &&
                    !string.IsNullOrEmpty(helper.SurgeryRoomID) &&
                    rooms.SurgeryRoomID == helper.SurgeryRoomID)
                {
                    ++score;
                }

                if (!string.IsNullOrEmpty(rooms.WaitingRoomID) &&
                    !string.IsNullOrEmpty(helper.WaitingRoomID) &&
                    rooms.WaitingRoomID == helper.WaitingRoomID)
                {
                    ++score;
                }

                // Only the first mapping to reach each score is kept, and mappings scoring zero
                // are ignored. If A matches the physician only (1) and B and C both match
                // physician and examination (2), B is returned because it reached 2 first.
                if (score > 0 && !pointsTable.ContainsKey(score))
                {
                    pointsTable.Add(score, rooms);
                }
            }
            // nehme der mit der höchsten Punktzahl
            bestMappingRoom = pointsTable.OrderByDescending(x => x.Key).Select(x => x.Value).FirstOrDefault();

            // Null when no configured mapping shares any non-empty field with the helper.
            return bestMappingRoom;
        }

        private TranslationState TryGetEntry(string environmentID, string key, string langCode = null)
        {
            TranslationState result = null;
            // A null or unsupported language code is replaced by the environment's default
            // language.
            langCode = TryGetLanguageCode(environmentID, langCode);

            using (var dbContext = new StateDBContext())
            {
                // Reads through a fresh context, so rows staged by a refresh but not yet saved are
                // not seen.
                result = dbContext.TranslationState.Where(x => x.EnvironmentID == environmentID
                   && x.LanguageCode == langCode
                   && x.TranslationKey == key).FirstOrDefault();
            }

            return result;
        }

        private IEnumerable<TranslationState> TryGetEntrys(string key)
        {
            List<TranslationState> result = new List<TranslationState>();

            using (var dbContext = new StateDBContext())
            {
                // Filters by key only, so rows of every environment and language come back.
                result = dbContext.TranslationState.Where(x => x.TranslationKey == key).ToList();
            }

            return result;
        }


        private void HandleUpdateEntry(StateDBContext db, TranslationState state, string environmentID, string langCode, string translationKey, string translation)
        {
            // A null state means no row exists yet, and the new entity with ID 0 is treated as an
            // insert below.
            var result = state ?? new TranslationState();

            // Compared before the assignment below overwrites the text. A new row, a changed text
            // or a text becoming empty moves the environment's last-change time forward;
            // mLastUpdated exists because CreateRoomTranslationDictionaryIfNeeded creates it
            // before calling Process.
            if (result.Translation != translation)
            {
                if (mLastUpdated.ContainsKey(environmentID) == false)
                {
                    mLastUpdated.Add(environmentID, DateTime.Now);
                }
                else
                {
                    mLastUpdated[environmentID] = DateTime.Now;
                }
            }


            result.EnvironmentID = environmentID;
            result.TranslationKey = translationKey;
            result.Translation = translation;
            result.LanguageCode = langCode;
            result.LastStateStamp = DateTime.Now;

            // A new entry with a non-empty text is inserted, and an existing row whose incoming
            // text is empty is removed. A new entry with an empty text is never attached, so
            // nothing is stored for it.
            if (result.ID == 0 && !string.IsNullOrEmpty(result.Translation))
            {
                db.Add<TranslationState>(result);
            }
            else if (result.ID != 0 && !string.IsNullOrEmpty(result.Translation) && result.Translation != translation)
            {
                db.Update<TranslationState>(result);
            }
            else if (result.ID != 0 && string.IsNullOrEmpty(result.Translation))
            {
                db.Remove<TranslationState>(result);
            }
        }


        /// <summary>
        /// Internal Method to process and translate an Translation Entry
        /// </summary>
        /// <param name="translationEntry"></param>
        /// <returns></returns>
        private string ResolveTranslation(TransMapper source, string translationEntry)
        {
            string result = "";
            if (!string.IsNullOrEmpty(translationEntry))
            {
                // Splitting on both braces and dropping empty parts turns "Room {SurgeryRoomName}
                // now" into "Room ", "SurgeryRoomName" and " now". Every part is tried as a
                // property name, and any part that matches none is appended as it is, without
                // braces.
                var props = translationEntry.Split(new char[] { '{', '}' }, StringSplitOptions.RemoveEmptyEntries);
                foreach (var prop in props)
                {
                    bool concatPropertyName = true;
                    if (source != null && !string.IsNullOrEmpty(prop))
                    {
                        var propertyRequest = source?.GetType();
                        if (propertyRequest != null)
                        {
                            // Handle Propery by declaration (tryget)
                            var propinfo = propertyRequest?.GetProperty(prop);
                            // The exact public property name is tried first. A match whose value
                            // is not a string, or is null, appends nothing and still suppresses
                            // the literal text.
                            if (propinfo != null)
                            {
                                var value = propinfo?.GetValue(source) as string;
                                result += value;
                                concatPropertyName = false;
                            }
                            else
                            {
                                // Handle Property with attribute
                                var allProperties = propertyRequest?.GetProperties().SelectMany(x => (TranslationSupportAttribute[])x.GetCustomAttributes(typeof(TranslationSupportAttribute), false));
                                // Otherwise the part is compared with each TranslationSupport
                                // attribute's TranslationKey, so "{Physician}" reads the property
                                // the attribute names on TransMapper.
                                var attribProperty = allProperties.Where(x => x.TranslationKey == prop).FirstOrDefault();
                                if (attribProperty != null)
                                {
                                    var propinfo2 = propertyRequest?.GetProperty(attribProperty.PropertyName);
                                    var value = propinfo2?.GetValue(source) as string;
                                    result += value;
                                    concatPropertyName = false;
                                }
                            }
                        }
                    }

                    if (concatPropertyName)
                    {
                        result += prop; // keine propertyname gefunden, verwende den Text selbst
                    }
                }
            }

            return result;
        }

        private string TryGetTranslationEntry(eTLanguageTranslation translation, string key)
        {
            // A null key or one missing from the configured translations gives null, which the
            // callers treat as not found.
            if (key != null && translation.Translations.ContainsKey(key))
            {
                return translation.Translations[key];
            }

            return null;
        }

        /// <summary>
        /// returns a langcode in any case
        /// </summary>
        /// <param name="environmentID"></param>
        /// <param name="langCode"></param>
        /// <returns></returns>
        private string TryGetLanguageCode(string environmentID, string langCode = null)
        {
            // Falls back when the code is empty or not among the environment's supported
            // languages. The order is the waiting-room DefaultNewsLanguage, then the language
            // marked as default, then the first supported one; the result is null when the
            // environment lists no languages.
            if (string.IsNullOrEmpty(langCode) || _Config.GetEnvCustomerInfo(environmentID).SupportedLanguages.Where(x => x.LanguageCode == langCode).Count() == 0)
            {
                var envInfo = _Config.GetEnvCustomerInfo(environmentID);

                // default via wr config defined
                var defaultWaitingRoomConfigLang = _Config.GetEnvWaitingRoomConfig(environmentID);
                var supportedLegs = envInfo.SupportedLanguages;

                var selectedLang = supportedLegs.Where(x => x.LanguageCode == defaultWaitingRoomConfigLang.DefaultNewsLanguage).FirstOrDefault(); ;
                if (selectedLang == null)
                {
                    selectedLang = supportedLegs.Where(x => x.IsDefault == true).FirstOrDefault();
                }
                if (selectedLang == null)
                {
                    selectedLang = supportedLegs.FirstOrDefault();
                }


                langCode = selectedLang?.LanguageCode;
            }

            return langCode;
        }
        #endregion Translations


        private void InitTranslationUpdateTimerIF()
        {
            try
            {
                if (mTranslationUpdateWatchTimer == null)
                {
                    // Fires every 10 seconds with AutoReset. The handler stops the timer while it
                    // works and restarts it afterwards.
                    mTranslationUpdateWatchTimer = new System.Timers.Timer(TimeSpan.FromSeconds(10).TotalMilliseconds);
                    mTranslationUpdateWatchTimer.Elapsed += On_TranslationUpdateWatchTimer_Elapsed;
                    mTranslationUpdateWatchTimer.AutoReset = true;
                    mTranslationUpdateWatchTimer.Enabled = true;
                }
                else
                    mTranslationUpdateWatchTimer.Start();
            }
            catch { }
        }

        private void On_TranslationUpdateWatchTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            try
            {
                // Stopping at the start and starting again in finally makes the next run wait a
                // full interval after this one ends, even when it throws.
                mTranslationUpdateWatchTimer.Stop();

                // Does nothing until a data layer has been set through SetDatalayer or
                // ResolveRoomTranslation.
                if (_DataLayerExt != null)
                    CreateRoomTranslationDictionaryIfNeeded(_DataLayerExt);
            }
            catch (Exception x)
            {
                _Logger.LogError(x, "Update translations config failed");
            }
            finally
            {
                mTranslationUpdateWatchTimer.Start();
            }
        }



        #region Implementation IStateDBServiceWebPush

        /// <summary>
        /// Add or Update a WebPushState in local State DB to able detecting the customer registration state after a service restart
        /// </summary>
        /// <param name="patient"></param>
        /// <param name="patientWebPushID"></param>
        /// <returns></returns>
        public bool AddOrUpdateWebPushPatient(eTPatient patient, Guid patientWebPushID)
        {
            // A missing patient or patient ID writes nothing and returns false.
            if (patient == null || String.IsNullOrEmpty(patient.ID))
                return false;

            lock (mWebPushSync)
            {
                using (var context = new StateDBContext())
                {
                    var uniqueItemKey = patient.ID ?? "";
                    // There is one row per patient ID. Registering again replaces its WebPushID
                    // and LastRegisterTimeStamp but keeps the first RegisterTimeStamp and any
                    // completion stamp.
                    var client = context.WebPushState.Where(x => x.ClientIdentifier == uniqueItemKey).FirstOrDefault() ?? new WebPushState()
                    {
                        RegisterTimeStamp = DateTime.Now
                    };

                    client.ClientIdentifier = uniqueItemKey;
                    client.WebPushID = patientWebPushID;
                    client.LastRegisterTimeStamp = DateTime.Now;

                    if (client.ID == 0)
                    {
                        context.Add(client);
                    }
                    else
                    {
                        context.Update(client);
                    }

                    return context.SaveChanges() != 0;
                }
            }
        }

        /// <summary>
        /// Add or update a WebPush Patient by WebPushID
        /// </summary>
        /// <param name="patientWebPushID"></param>
        /// <param name="registerComplete"></param>
        /// <returns></returns>
        public bool AddOrUpdateWebPushPatient(Guid patientWebPushID, bool registerComplete)
        {
            bool result = false;
            // Guid.Empty is rejected, so it never matches a stored row.
            if (patientWebPushID == Guid.Empty)
                return false;

            lock (mWebPushSync)
            {
                using (var context = new StateDBContext())
                {
                    // Only an existing row is updated; an unknown WebPushID creates nothing and
                    // returns false.
                    var entry = context.WebPushState.Where(x => x.WebPushID == patientWebPushID).FirstOrDefault();

                    if (entry != null)
                    {
                        entry.WebPushID = patientWebPushID;
                        // Passing false leaves any earlier completion stamp in place, so a
                        // completed registration is never reset here.
                        if (registerComplete == true)
                        {
                            entry.CustomerRegisterTimeStamp = DateTime.Now;
                        }

                        if (entry.ID == 0)
                        {
                            context.Add(entry);
                        }
                        else
                        {
                            context.Update(entry);
                        }

                        result = context.SaveChanges() != 0;
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Get PatientID by Guid
        /// </summary>
        /// <param name="patientWebPushID"></param>
        /// <returns></returns>
        public string GetPatientID(Guid patientWebPushID)
        {
            if (patientWebPushID == Guid.Empty)
                return null;

            using (var context = new StateDBContext())
            {
                // Only registrations with a completion stamp map back to a patient ID; unfinished
                // ones return null like unknown IDs.
                var client = context.WebPushState.AsQueryable().Where(x => x.WebPushID == patientWebPushID && x.WebPushID != Guid.Empty && x.CustomerRegisterTimeStamp != DateTime.MinValue).FirstOrDefault();
                if (client != null)
                {
                    return client.ClientIdentifier;
                }
                else
                    return null;
            }
        }

        /// <summary>
        /// Get Register Complete Status
        /// </summary>
        /// <param name="patientWebPushID"></param>
        /// <returns></returns>
        public bool GetPatientRegisterComplete(Guid patientWebPushID)
        {
            if (patientWebPushID == Guid.Empty)
                return false;

            using (var context = new StateDBContext())
            {
                // Finds the row without the completion filter, so an unfinished registration
                // returns false rather than being treated as unknown.
                var client = context.WebPushState.AsQueryable().Where(x => x.WebPushID == patientWebPushID && x.WebPushID != Guid.Empty).FirstOrDefault();
                if (client != null)
                {
                    return client.CustomerRegisterTimeStamp != DateTime.MinValue;
                }
                else
                    return false;
            }
        }

        /// <summary>
        /// Get WebPush Guid By Patient
        /// </summary>
        /// <param name="patient"></param>
        /// <returns></returns>
        public Guid? GetPatientWebPushID(eTPatient patient)
        {
            if (patient == null || String.IsNullOrEmpty(patient.ID))
                return null;

            using (var context = new StateDBContext())
            {
                var uniqueItemKey = patient.ID ?? "";
                // Returns the WebPushID only after the customer registration has completed; before
                // that the result is null, just as for unknown patients.
                var client = context.WebPushState.AsQueryable().Where(x => x.ClientIdentifier == uniqueItemKey && x.WebPushID != Guid.Empty && x.CustomerRegisterTimeStamp != DateTime.MinValue).FirstOrDefault();
                if (client != null)
                {
                    return client.WebPushID;
                }
                else
                    return null;
            }
        }

        #endregion Implementation IStateDBServiceWebPush
    }
}
