#define NOTSUPPORTEDBYREG24

using syriRia.eTerminalService.Configlayer.SQL;
using syriRia.eTerminalService.Core.Model;
using syriRia.eTerminalService.Core.Model.Settings;
using syriRia.eTerminalService.Datalayer;
using static syriRia.eTerminalService.Datalayer.DataLayerManagerService;
using Microsoft.Extensions.DependencyInjection;
using System;
using System.Collections.Generic;
using System.Linq;

namespace syriRia.eTerminalService.RestAPI.Model.AdminToolModels.EditorPages.BasePages
{
#if NOTSUPPORTEDBYREG24
    [NotSupportedForRegkeyBased24]
#endif
    public abstract class RoomEditorBasePage<T> : RestBaseEditorPage where T : RoomEditorBasePage<T>
    {
        public abstract string GetTranslationKeyPrefix();

        public abstract eTRoomKind GetRoomKind();

        public abstract IEnumerable<eTRoomEntry> GetRemoteRooms(IDataLayerService dataLayerService, eTAuthToken token);

        public abstract eTRoomConfigEntry? GetDefaultRoom_Config(eTRoomsConfig config);

        public abstract IEnumerable<eTRoomConfigEntry> GetRooms_Config(eTRoomsConfig config);


        public abstract void SetDefaultRoom_Config(eTRoomsConfig targetConfig, eTRoomConfigEntry? room);

        public abstract void SetRooms_Config(eTRoomsConfig targetConfig, IEnumerable<eTRoomConfigEntry> rooms);


        public RestSettingsEntry<RestRoomConfigEntry> DefaultRoom { get; set; }

        public RestSettingsEntry<List<RestRoomConfigEntry>> Rooms { get; set; }

        public RoomEditorBasePage(eTFullServerConfig serverConfig, string configStateID, Func<string, IDictionary<string, string>> getTranslations, eTPluginInfos eTPluginMetaInfos) : base(serverConfig, configStateID, getTranslations, eTPluginMetaInfos)
        {
        }

        public RoomEditorBasePage(string jsonConfig) : base(jsonConfig)
        {

        }

        public RoomEditorBasePage() : base()
        {
        }

        public override void OnFillPropertysByDTO(eTFullServerConfig config, Func<string, IDictionary<string, string>> getTranslations, eTPluginInfos eTPluginMetaInfos)
        {
            var notSupported = SetPageNotSupportedStatusForMedOrgIf(eTPluginMetaInfos);

            if (notSupported)
            {
                Converter.Disable(DefaultRoom);
                Converter.Disable(Rooms);
                return;
            }

            // load default settings for this page
            var envId = config.EnvConfig.EnvironmentID;
            var token = eTAuthToken.CreateInternalUsage(envId);
            var roomsConfig = config.EnvConfig.PluginConfig.RoomMappingConfig;

            var dataService = AppContextService._ServiceProvider.GetService<IDataLayerService>();
            var stateDbService = AppContextService._ServiceProvider.GetService<IStateDBServiceTranslations>();

            var roomsRemote = GetRemoteRooms(dataService, token);
            var roomsConfigLocal = GetRooms_Config(roomsConfig);
            var defaultRoom = GetDefaultRoom_Config(roomsConfig);

            var known_Room_IDs = roomsRemote.Select(x => x.RoomID).ToList();

            this.DefaultRoom = new RestRoomConfigEntry(defaultRoom, getTranslations, known_Room_IDs) { AllowEdit = false };

            // build entry-dto's
            var finalDTOMappings = new List<RestRoomConfigEntry>();
            
            // first, import all configured rooms except the default room
            foreach (var room in roomsConfigLocal)
            {
                if (room == null) continue;

                if (room != defaultRoom)
                {
                    finalDTOMappings.Add(new RestRoomConfigEntry(room, getTranslations, known_Room_IDs));
                }
            }
            // now we scan for unknown rooms and add them to our list
            foreach (var remoteR in roomsRemote)
            {
                if (!finalDTOMappings.Where(x => x.RoomID == remoteR.RoomID).Any())
                {
                    finalDTOMappings.Add(new RestRoomConfigEntry(remoteR, stateDbService.GetRoomWalkTranslationKey(GetRoomKind(), remoteR.RoomID /*case unknown room - fallback*/)));
                }
            }

            finalDTOMappings.RemoveAll(x => x.RoomID == "undefiend");

            this.Rooms = finalDTOMappings;
        }
        public override void OnApplyNewSettings(eTUIConfigState state, eTFullServerConfig targetConfigInstance)
        {
            //settings restore config
            var roomConfigItems = targetConfigInstance.EnvConfig.PluginConfig.RoomMappingConfig;

            var envID = state.EnvironmentID;
            var token = eTAuthToken.CreateInternalUsage(envID);
            var dataService = AppContextService._ServiceProvider.GetService<IDataLayerService>();

            var roomsRemote = GetRemoteRooms(dataService, token);

            string translationKeyPrefix = GetTranslationKeyPrefix();

            // make sure only rooms will affect our itemlist, if they really do have any changes
            var changedRooms = GetChangedRooms(this.Rooms.Value, roomsRemote);// full dto entry

            // assign translation keys where missing and store the texts in the language dictionaries
            foreach (var room in changedRooms)
            {
                if(string.IsNullOrEmpty(room.RoomDescriptionText.ServerMappingHelperValue))
                {
                    room.RoomDescriptionText.ServerMappingHelperValue = Utility.GetNextFreeTranslationKey(translationKeyPrefix, targetConfigInstance.EnvConfig.PluginConfig.Languages);
                }

                Utility.AddOrUpdateKeysToDic(room.RoomDescriptionText.ServerMappingHelperValue, room.RoomDescriptionText, targetConfigInstance.EnvConfig.PluginConfig.Languages);
            }

            if(this.DefaultRoom.Value.RoomDescriptionText.ServerMappingHelperValue == null)
            {
                this.DefaultRoom.Value.RoomDescriptionText.ServerMappingHelperValue = Utility.GetNextFreeTranslationKey(translationKeyPrefix, targetConfigInstance.EnvConfig.PluginConfig.Languages);
            }
            
            Utility.AddOrUpdateKeysToDic(this.DefaultRoom.Value.RoomDescriptionText.ServerMappingHelperValue, this.DefaultRoom.Value.RoomDescriptionText, targetConfigInstance.EnvConfig.PluginConfig.Languages);

            //  apply now the changes to our serverconfig
            SetRooms_Config(roomConfigItems, Converter.ToDTO(changedRooms));
            SetDefaultRoom_Config(roomConfigItems, Converter.ToDTO(this.DefaultRoom.Value));
        }

        public override void OnFillPropertysByRestDTO(string jsonConfig)
        {
            var restModel = Newtonsoft.Json.JsonConvert.DeserializeObject<T>(jsonConfig);

            this.DefaultRoom = restModel.DefaultRoom;
            this.Rooms = restModel.Rooms;
        }

        private List<RestRoomConfigEntry> GetChangedRooms(List<RestRoomConfigEntry> incommingRooms, IEnumerable<eTRoomEntry> knownRooms)
        { 
            var changedPatients = new List<RestRoomConfigEntry>();

            foreach(var inRoom in incommingRooms)
            {
                var targetKnownRoom = knownRooms.Where(x => x.RoomID == inRoom.RoomID).FirstOrDefault();

                // no remote known room -> incomming is NEW
                if(targetKnownRoom == null)
                {
                    changedPatients.Add(inRoom);
                } 
                // remote known room -> maybe nothing changed
                else if(targetKnownRoom != null)
                {
                    bool didChanged = targetKnownRoom.RoomName != inRoom.RoomName || !Utility.CompareDic(targetKnownRoom.RoomWalkDescription, inRoom.RoomDescriptionText);

                    if (didChanged) 
                    {
                        changedPatients.Add(inRoom);
                    }
                }
            }

            return changedPatients;
        }
    }
}
