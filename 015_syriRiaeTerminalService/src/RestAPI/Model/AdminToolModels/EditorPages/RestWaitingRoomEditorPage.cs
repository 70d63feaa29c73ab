/*
 * Binds the shared room editor to waiting rooms. It mirrors the surgery room page but reads and
 * writes the waiting room entries of the room mapping configuration and loads the plugin's waiting
 * rooms. RoomEditorBasePage drives filling, change detection and applying.
 */
using syriRia.eTerminalService.Core.Model;
using syriRia.eTerminalService.Core.Model.Settings;
using syriRia.eTerminalService.Datalayer;
using static syriRia.eTerminalService.Datalayer.DataLayerManagerService;
using syriRia.eTerminalService.RestAPI.Model.AdminToolModels.EditorPages.BasePages;
using System;
using System.Collections.Generic;

namespace syriRia.eTerminalService.RestAPI.Model.AdminToolModels.EditorPages
{
    public class RestWaitingRoomEditorPage : RoomEditorBasePage<RestWaitingRoomEditorPage>
    {
        public RestWaitingRoomEditorPage(eTFullServerConfig serverConfig, string configStateID, Func<string, IDictionary<string, string>> getTranslations, eTPluginInfos eTPluginMetaInfos) : base(serverConfig, configStateID, getTranslations, eTPluginMetaInfos)
        {
        }

        public RestWaitingRoomEditorPage(string jsonConfig) : base(jsonConfig)
        {

        }

        public RestWaitingRoomEditorPage() : base()
        {
        }
        
        public override string GetTranslationKeyPrefix()
        {
            return "md-wai-Room";
        }

        public override eTRoomKind GetRoomKind()
        {
            // The base passes this when it builds a fallback translation key for a remote room
            // that has no configured entry.
            return eTRoomKind.WaitingRoom;
        }

        public override eTRoomConfigEntry? GetDefaultRoom_Config(eTRoomsConfig config)
        {
            return config.DefaultWaitingRoom;
        }

        public override IEnumerable<eTRoomConfigEntry> GetRooms_Config(eTRoomsConfig config)
        {
            return config.WaitingRooms;
        }

        public override IEnumerable<eTRoomEntry> GetRemoteRooms(IDataLayerService dataLayerService, eTAuthToken token)
        {
            // The base passes the room IDs from this call to each configured entry. A posted room
            // whose ID is not among them counts as new.
            return dataLayerService.GetPluginWaitingRooms(token, 0, 10);
        }

        public override void SetDefaultRoom_Config(eTRoomsConfig targetConfig, eTRoomConfigEntry? room)
        {
            // Receives the converted DefaultRoom entry on apply. When filling, the base keeps this
            // room out of the Rooms list.
            targetConfig.DefaultWaitingRoom = room;
        }

        public override void SetRooms_Config(eTRoomsConfig targetConfig, IEnumerable<eTRoomConfigEntry> rooms)
        {
            targetConfig.WaitingRooms = rooms;
        }
    }
}
