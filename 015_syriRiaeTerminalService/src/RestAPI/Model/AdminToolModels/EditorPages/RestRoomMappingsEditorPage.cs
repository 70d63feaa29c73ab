/*
 * Builds the admin editor page for room mappings from the server config. It fills choice lists for
 * treatment rooms, waiting rooms, physicians and examinations, plus the editable list of mappings,
 * where each mapping links an examination and a physician to a surgery room and a waiting room.
 * OnFillPropertysByDTO first runs a plugin support check, then copies the mappings, then calls the
 * four Set helpers. Those helpers merge config entries with entries fetched from the data layer
 * under an internal token for the environment. On the way back, OnFillPropertysByRestDTO keeps
 * only Mappings from the posted JSON, and OnApplyNewSettings writes them into the target config.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using syriRia.eTerminalService.Configlayer.SQL;
using syriRia.eTerminalService.Core.Model;
using syriRia.eTerminalService.Core.Model.Settings;
using syriRia.eTerminalService.Datalayer;
using static syriRia.eTerminalService.Datalayer.DataLayerManagerService;
using Microsoft.Extensions.DependencyInjection;
using Newtonsoft.Json;
using System.Text.Json.Serialization;

namespace syriRia.eTerminalService.RestAPI.Model.AdminToolModels.EditorPages
{
    public class RestRoomMappingsEditorPage : RestBaseEditorPage
    {
        #region Propertys

        /// <summary>
        /// Default rooms are kept apart from the lists. The Set helpers skip the configured default
        /// when they fill TreatmentRooms and WaitingRooms, and expose it here with AllowEdit set to
        /// false.
        /// </summary>
        public RestSettingsEntry<RestRoomConfigEntry> DefaultTreatmentRoom { get; set; }
        public RestSettingsEntry<List<RestRoomConfigEntry>> TreatmentRooms { get; set; }

        public RestSettingsEntry<RestRoomConfigEntry> DefaultWaitingRoom { get; set; }
        public RestSettingsEntry<List<RestRoomConfigEntry>> WaitingRooms { get; set; }

        /// <summary>
        /// Filled from the config mapping flagged IsDefault. That mapping is kept out of
        /// PhysicianList.
        /// </summary>
        public RestSettingsEntry<RestAdminPhyicanMapEntry> DefaultPhysician { get; set; }
        public RestSettingsEntry<List<RestAdminPhyicanMapEntry>> PhysicianList { get; set; }

        public RestSettingsEntry<List<RestAdminExaminationMapEntry>> ExaminationList { get; set; }

        /// <summary>
        /// The only property that OnFillPropertysByRestDTO reads back and OnApplyNewSettings writes
        /// to the config. The other properties are filled for display only.
        /// </summary>
        public RestSettingsEntry<List<RestRoomMappingEntry>> Mappings { get; set; }
        #endregion

        #region Konstrukt / Override Methods

        public RestRoomMappingsEditorPage(eTFullServerConfig serverConfig, 
                                          string configStateID, 
                                          Func<string, IDictionary<string, string>> getTranslations, 
                                          eTPluginInfos eTPluginMetaInfos) : base(serverConfig, configStateID, getTranslations, eTPluginMetaInfos) { }
        public RestRoomMappingsEditorPage(string jsonConfig) : base(jsonConfig) { }

        public RestRoomMappingsEditorPage() { }

        public override void OnFillPropertysByDTO(eTFullServerConfig config,
                                                  Func<string, IDictionary<string, string>> getTranslations,
                                                  eTPluginInfos eTPluginMetaInfos)
        {
            // If the plugin metadata marks this page as unsupported, Mappings is disabled and the
            // method returns before reading the config or the data layer, so none of the other
            // properties are filled here.
            bool pageNotSupportedStatus = SetPageNotSupportedStatusForMedOrgIf(eTPluginMetaInfos);
            if (pageNotSupportedStatus)
            {
                Converter.Disable(Mappings);
                return;
            }
            eTRoomsConfig roomConfigPlugin = config.EnvConfig.PluginConfig.RoomMappingConfig;

            // Copies each configured mapping field by field into a REST entry. The list is
            // assigned to Mappings and then filtered through Mappings.Value.
            Mappings = roomConfigPlugin.RoomMappings.Select(x =>
                new RestRoomMappingEntry
                {
                    Enabled = x.Enabled,
                    DisplayName = x.DisplayName,
                    ExaminationID = x.ExaminationID,
                    PhysicianID = x.PhysicianID,
                    SurgeryRoomID = x.SurgeryRoomID,
                    WaitingRoomID = x.WaitingRoomID
                }).ToList();

            // A mapping is dropped if any one of its four IDs equals the string "undefiend".
            Mappings.Value.RemoveAll(x => x.ExaminationID == "undefiend");
            Mappings.Value.RemoveAll(x => x.PhysicianID == "undefiend");
            Mappings.Value.RemoveAll(x => x.SurgeryRoomID == "undefiend");
            Mappings.Value.RemoveAll(x => x.WaitingRoomID == "undefiend");

            // The services come from the application-wide service provider, not through the
            // constructor.
            IDataLayerService dlService = AppContextService._ServiceProvider.GetService<IDataLayerService>();
            IStateDBServiceTranslations translationService = AppContextService._ServiceProvider.GetService<IStateDBServiceTranslations>();
            string envID = config.EnvConfig.EnvironmentID;
            // One internal-usage token for this environment is passed to every data-layer call
            // made by the helpers below.
            eTAuthToken internalAdminToken = eTAuthToken.CreateInternalUsage(envID);

            // Each helper fills one list property, and all but SetExaminations also fill a
            // default. The helpers merge config entries with data-layer results.
            SetTreatmentRooms(getTranslations, roomConfigPlugin, dlService, translationService, internalAdminToken);
            SetWaitingRooms(getTranslations, roomConfigPlugin, dlService, translationService, internalAdminToken);
            SetPhysicans(config, dlService, envID, internalAdminToken);
            SetExaminations(dlService, internalAdminToken);
        }

        public override void OnApplyNewSettings(eTUIConfigState state, eTFullServerConfig targetConfigInstance)
        {
            eTRoomsConfig roomConfigPlugin = targetConfigInstance.EnvConfig.PluginConfig.RoomMappingConfig;

            // Replaces RoomMappings in the target config wholesale with the current entries, so
            // mappings removed on the client disappear from the config. No other part of the room
            // config is changed here.
            roomConfigPlugin.RoomMappings = Mappings.Value.Select(x => new eTRoomConfigMappingEntry
            {
                Enabled = x.Enabled,
                DisplayName = x.DisplayName,
                ExaminationID = x.ExaminationID,
                PhysicianID = x.PhysicianID,
                SurgeryRoomID = x.SurgeryRoomID,
                WaitingRoomID = x.WaitingRoomID
            }).ToList();
        }

        public override void OnFillPropertysByRestDTO(string jsonConfig)
        {
            // The whole page is deserialized, but only Mappings is taken over. Every other
            // property of this instance keeps what it held.
            RestRoomMappingsEditorPage temp = JsonConvert.DeserializeObject<RestRoomMappingsEditorPage>(jsonConfig);
            Mappings = temp.Mappings;
        }
        #endregion

        #region Helper/Misc methods

        private void SetExaminations(IDataLayerService dlService, eTAuthToken token)
        {
            // Requests page 0 with page size 10 and maps each result to an ID/name pair. Nothing
            // from the config is merged in, and there is no default.
            IEnumerable<eTExamination> examinations = dlService.GetPluginExaminations(token, pageNumber: 0, pageSize: 10);
            ExaminationList = examinations.Select(x =>
                            new RestAdminExaminationMapEntry
                            {
                                ExaminationID = x.ExaminationID,
                                ExaminationName = x.ExaminationName
                            }).ToList();
        }

        /// <summary>
        /// Puts the physician mappings from the config first, then adds data-layer physicians that
        /// are not yet listed, so on a duplicate PhysicianID the config entry is kept.
        /// </summary>
        private void SetPhysicans(eTFullServerConfig config, IDataLayerService dlService, string envID, eTAuthToken token)
        {
            eTPluginConfigFilePhysicanMappings phyConfigPlugin = config.EnvConfig.PluginConfig.PhysiciansConfig;

            IEnumerable<eTPhysican> remotePhysicans = dlService.GetPluginPhysicans(token, pageNumber: 0, pageSize: 10);
            IEnumerable<eTPluginConfigFilePhysicanMapping> phyMapsFromPlugConfig = phyConfigPlugin.PhysicianMappings;
            List<RestAdminPhyicanMapEntry> physicanList = new List<RestAdminPhyicanMapEntry>();

            // Null entries and the default mapping are skipped. The default is exposed through
            // DefaultPhysician instead.
            foreach (eTPluginConfigFilePhysicanMapping item in phyMapsFromPlugConfig)
            {
                if (item == null)
                    continue;

                //skip default phy
                if (item.IsDefault)
                    continue;

                physicanList.Add(new RestAdminPhyicanMapEntry(envID, item));
            }

            //add the not saved remote phy's
            foreach (eTPhysican remoteP in remotePhysicans)
            {
                //for each remote phy, if there is no phy in the mapping list then add
                if (!physicanList.Where(x => x.PhysicianID == remoteP.PhysicianID).Any())
                    physicanList.Add(new RestAdminPhyicanMapEntry(envID, remoteP));
            }

            // Example: the config holds P1 (default) and P2, and the data layer returns P2 and P3.
            // The list becomes P2 from the config and P3 from the data layer. Because P1 is not in
            // the list, a remote P1 would also be added.
            PhysicianList = physicanList;

            // Takes the first non-null mapping flagged IsDefault. If there is none, FirstOrDefault
            // yields null, and that null is what gets assigned.
            DefaultPhysician = phyMapsFromPlugConfig.Where(x => x != null && x.IsDefault).Select(x => new RestAdminPhyicanMapEntry(envID, x)).FirstOrDefault();

        }

        /// <summary>
        /// Config rooms get their text through getTranslations. Remote rooms instead get a
        /// room-walk translation key for the surgery room kind.
        /// </summary>
        private void SetTreatmentRooms(Func<string, IDictionary<string, string>> getTranslations, eTRoomsConfig roomMappingConfig, IDataLayerService dlService, IStateDBServiceTranslations translationService, eTAuthToken token)
        {
            IEnumerable<eTRoomEntry> remoteRooms = dlService.GetPluginSurgeryRooms(token, pageNumber: 0, pageSize: 10);
            List<eTRoomConfigEntry> confRooms = roomMappingConfig.SurgeryRooms.ToList();
            eTRoomConfigEntry confDefaultRoom = roomMappingConfig.DefaultSurgeryRoom;
            List<RestRoomConfigEntry> tmpAddedRooms = new List<RestRoomConfigEntry>();

            foreach (eTRoomConfigEntry item in confRooms)
            {
                if (item == null)
                    continue;

                // Skips the configured default room, which appears only in DefaultTreatmentRoom.
                if (item == confDefaultRoom)
                    continue;

                // Config rooms go in first, so a remote room with the same RoomID is not added.
                tmpAddedRooms.Add(new RestRoomConfigEntry(item, getTranslations, null));
            }


            //add the not saved remote rooms
            foreach (eTRoomEntry remoteR in remoteRooms)
            {

                //for each remote room, if there is no room in the list then add
                if (!tmpAddedRooms.Where(x => x.RoomID == remoteR.RoomID).Any())
                    tmpAddedRooms.Add(new RestRoomConfigEntry(remoteR, translationService.GetRoomWalkTranslationKey(eTRoomKind.SurgeryRoom, remoteR.RoomID)));
            }


            //delete the fuckin undefiends
            tmpAddedRooms.RemoveAll(x => x.RoomID == "undefiend");

            // The "undefiend" removal runs after the merge, so it drops matching rooms from both
            // sources. Example: config A (default) and B, remote B, C and "undefiend", give B from
            // the config plus C.
            TreatmentRooms = tmpAddedRooms.ToList();

            // Built from the configured default, which the loop left out of TreatmentRooms, with
            // AllowEdit set to false.
            DefaultTreatmentRoom = new RestRoomConfigEntry(confDefaultRoom, getTranslations, null) { AllowEdit = false };
        }

        /// <summary>
        /// Mirrors SetTreatmentRooms for waiting rooms.
        /// </summary>
        private void SetWaitingRooms(Func<string, IDictionary<string, string>> getTranslations, eTRoomsConfig roomMappingConfig, IDataLayerService dlService, IStateDBServiceTranslations translationService, eTAuthToken token)
        {
            // Differs from the treatment-room flow only in reading WaitingRooms and
            // DefaultWaitingRoom, calling GetPluginWaitingRooms, and using the waiting room kind
            // for remote translation keys.
            IEnumerable<eTRoomEntry> remoteRooms = dlService.GetPluginWaitingRooms(token, pageNumber: 0, pageSize: 10);
            List<eTRoomConfigEntry> confRooms = roomMappingConfig.WaitingRooms.ToList();
            eTRoomConfigEntry confDefaultRoom = roomMappingConfig.DefaultWaitingRoom;
            List<RestRoomConfigEntry> tmpAddedRooms = new List<RestRoomConfigEntry>();

            foreach (eTRoomConfigEntry item in confRooms)
            {
                if (item == null)
                    continue;

                if (item == confDefaultRoom)
                    continue;

                tmpAddedRooms.Add(new RestRoomConfigEntry(item, getTranslations, null));
            }


            //add the not saved remote rooms
            foreach (eTRoomEntry remoteR in remoteRooms)
            {

                //for each remote room, if there is no room in the list then add
                if (!tmpAddedRooms.Where(x => x.RoomID == remoteR.RoomID).Any())
                    tmpAddedRooms.Add(new RestRoomConfigEntry(remoteR, translationService.GetRoomWalkTranslationKey(eTRoomKind.WaitingRoom, remoteR.RoomID)));
            }


            //delete the fuckin undefiends
            tmpAddedRooms.RemoveAll(x => x.RoomID == "undefiend");

            WaitingRooms = tmpAddedRooms.ToList();

            // As with treatment rooms, the default is kept out of WaitingRooms and shown here with
            // AllowEdit set to false.
            DefaultWaitingRoom = new RestRoomConfigEntry(confDefaultRoom, getTranslations, null) { AllowEdit = false };
        }
        #endregion
    }
}
