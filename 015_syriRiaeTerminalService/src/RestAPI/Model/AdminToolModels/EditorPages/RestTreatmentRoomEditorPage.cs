/*
 * Binds the shared room editor to surgery rooms. Each override tells RoomEditorBasePage which part
 * of the room mapping configuration to read and replace, which remote list to load, and which key
 * prefix and room kind to use. The base class does all loading, comparing and translation
 * handling, and calls these hooks in its fill and apply steps.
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
    public class RestTreatmentRoomEditorPage : RoomEditorBasePage<RestTreatmentRoomEditorPage>
    {
        public RestTreatmentRoomEditorPage(eTFullServerConfig serverConfig, string configStateID, Func<string, IDictionary<string, string>> getTranslations, eTPluginInfos eTPluginMetaInfos) : base(serverConfig, configStateID, getTranslations, eTPluginMetaInfos)
        {
            
        }

        public RestTreatmentRoomEditorPage(string jsonConfig) : base(jsonConfig)
        {

        }

        public RestTreatmentRoomEditorPage() : base()
        {
        }

        public override string GetTranslationKeyPrefix()
        {
            // New description texts without a key get the next free key that starts with this
            // prefix.
            return "md-sur-Room";
        }

        public override eTRoomKind GetRoomKind()
        {
            return eTRoomKind.SurgeryRoom;
        }

        public override eTRoomConfigEntry? GetDefaultRoom_Config(eTRoomsConfig config)
        {
            return config.DefaultSurgeryRoom;
        }

        public override IEnumerable<eTRoomConfigEntry> GetRooms_Config(eTRoomsConfig config)
        {
            return config.SurgeryRooms;
        }

        public override IEnumerable<eTRoomEntry> GetRemoteRooms(IDataLayerService dataLayerService, eTAuthToken token)
        {
            return dataLayerService.GetPluginSurgeryRooms(token, 0, 10);
        }

        public override void SetDefaultRoom_Config(eTRoomsConfig targetConfig, eTRoomConfigEntry? room)
        {
            targetConfig.DefaultSurgeryRoom = room;
        }

        public override void SetRooms_Config(eTRoomsConfig targetConfig, IEnumerable<eTRoomConfigEntry> rooms)
        {
            // Receives only the rooms the base found changed or new, and replaces the whole list
            // with them.
            targetConfig.SurgeryRooms = rooms;
        }
    }
}
