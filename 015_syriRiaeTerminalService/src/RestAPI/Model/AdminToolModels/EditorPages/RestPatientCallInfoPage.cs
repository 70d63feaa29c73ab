/*
 * Maps waiting-room display settings between the server config and the admin tool: the format of
 * patient names on call screens and two display durations. Each duration is split into a number
 * and a unit dropdown, then recombined into a time span on apply. The name-format dropdown lists
 * every render mode with a fixed example label. On apply, the selected entry's enum name is parsed
 * back into the mode.
 */
using syriRia.eTerminalService.Core.Model;
using syriRia.eTerminalService.Core.Model.Settings;
using static syriRia.eTerminalService.Datalayer.DataLayerManagerService;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.SignalR;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;

namespace syriRia.eTerminalService.RestAPI.Model.AdminToolModels.EditorPages
{
    public class RestPatientCallInfoPage : RestBaseEditorPage
    {
        public RestSettingsEntry<List<RestSettingsDropDownEntry>> PatientCallNameFormat { get; set; }
        public RestSettingsEntry<int> LargeViewDisplayTimeValue { get; set; }
        public RestSettingsEntry<List<RestSettingsDropDownEntry>> LargeViewDisplayTimeKind { get; set; }
        public RestSettingsEntry<int> PatientCallDisplayTimeValue { get; set; }
        public RestSettingsEntry<List<RestSettingsDropDownEntry>> PatientCallDisplayTimeKind { get; set; }


        public RestPatientCallInfoPage(eTFullServerConfig serverConfig, string configStateID, Func<string, IDictionary<string, string>> getTranslations, eTPluginInfos eTPluginMetaInfos) : base(serverConfig, configStateID, getTranslations, eTPluginMetaInfos)
        {
        }

        public RestPatientCallInfoPage(string jsonConfig) : base(jsonConfig)
        {
        }

        public RestPatientCallInfoPage()
        {

        }

        public override void OnFillPropertysByDTO(eTFullServerConfig config, Func<string, IDictionary<string, string>> getTranslations, eTPluginInfos eTPluginMetaInfos)
        {
            // Every enum value becomes an entry, so a mode without a key in displayValues makes
            // the dictionary lookup below throw KeyNotFoundException.
            var nameFormats = Enum.GetValues<eTSmartTVPatientRenderMode>();

            // Each label shows the sample output of a mode for the same full name.
            Dictionary<eTSmartTVPatientRenderMode, string> displayValues = new Dictionary<eTSmartTVPatientRenderMode, string>()
            {
                {eTSmartTVPatientRenderMode.ModeA_PreName_1_Name_Full,"(Hans Müller) -> H. Müller"},
                {eTSmartTVPatientRenderMode.ModeB_PreName_3_Name_3,"(Hans Müller) -> Han. Mül"},
                {eTSmartTVPatientRenderMode.ModeC_PreName_Full_Name_Full,"(Hans Müller) -> Hans Müller"},
                {eTSmartTVPatientRenderMode.ModeD_PreName_1_Name_2_NoSEXDisplay,"(Hans Müller) -> HMü"},
                {eTSmartTVPatientRenderMode.ModeE_PreName_2_Name_2_NoSEXDisplay,"(Hans Müller) -> HaMü"},
                {eTSmartTVPatientRenderMode.ModeF_Nummeric_DaylieReset,"(Hans Müller) -> 12"},
                {eTSmartTVPatientRenderMode.ModeG_Nummeric_Random,"(Hans Müller) -> 931244"},
            };

            // ServerMappingHelperValue holds the enum name so OnApplyNewSettings can parse it
            // back. The entry equal to the configured PatientRenderMode is preselected.
            PatientCallNameFormat = nameFormats.Select(x => new RestSettingsDropDownEntry() { Value = displayValues[x], Selected = x == config.EnvConfig.PluginConfig.UIWaitingRoomOptions.PatientRenderMode, ServerMappingHelperValue = x.ToString() }).ToList();

            // The stored duration is split into a number and a unit. The first predicate passed to
            // CreateTimespanKindEntrys matches the unit read from the config. The second is true
            // only for Second and Minute.
            var tmpViewDisplayTime = Utility.GetTimespanKindValue(config.EnvConfig.PluginConfig.UIWaitingRoomOptions.DisplayPatientBeforeMove);
            LargeViewDisplayTimeValue = tmpViewDisplayTime.timeValue;
            LargeViewDisplayTimeKind = Utility.CreateTimespanKindEntrys(kind => kind == tmpViewDisplayTime.timeKind, kind => kind == mdTimeSpanKind.Second || kind == mdTimeSpanKind.Minute).ToList();

            // Same split as above, applied to how long a waiting-room entry stays before removal.
            var tmpPatientCallDisplayTime = Utility.GetTimespanKindValue(config.EnvConfig.PluginConfig.UIWaitingRoomOptions.DisplayWaitingRoomEntryBeforeRemove);
            PatientCallDisplayTimeValue = tmpPatientCallDisplayTime.timeValue;
            PatientCallDisplayTimeKind = Utility.CreateTimespanKindEntrys(kind => kind == tmpPatientCallDisplayTime.timeKind, kind => kind == mdTimeSpanKind.Second || kind == mdTimeSpanKind.Minute).ToList();
        }
        public override void OnApplyNewSettings(eTUIConfigState state, eTFullServerConfig targetConfigInstance)
        {
            var serverWaitingRoomConfig = targetConfigInstance.EnvConfig.PluginConfig.UIWaitingRoomOptions;

            // Only the first selected entry counts. With none selected, FirstOrDefault yields the
            // enum's default value, and a ServerMappingHelperValue that is not an enum name makes
            // Enum.Parse throw.
            serverWaitingRoomConfig.PatientRenderMode = PatientCallNameFormat.Value.Where(x => x.Selected).Select(x => Enum.Parse<eTSmartTVPatientRenderMode>(x.ServerMappingHelperValue)).FirstOrDefault();
            // Each duration is rebuilt from the posted number and unit dropdown, the reverse of
            // GetTimespanKindValue in OnFillPropertysByDTO.
            serverWaitingRoomConfig.DisplayPatientBeforeMove = Utility.GetTimespanValue(LargeViewDisplayTimeValue, LargeViewDisplayTimeKind.Value);
            serverWaitingRoomConfig.DisplayWaitingRoomEntryBeforeRemove = Utility.GetTimespanValue(PatientCallDisplayTimeValue, PatientCallDisplayTimeKind.Value);
        }

        public override void OnFillPropertysByRestDTO(string jsonConfig)
        {
            // All five posted entries are copied, and OnApplyNewSettings reads each of them.
            RestPatientCallInfoPage entrys = JsonConvert.DeserializeObject<RestPatientCallInfoPage>(jsonConfig);
            this.PatientCallNameFormat = entrys.PatientCallNameFormat;
            this.LargeViewDisplayTimeValue = entrys.LargeViewDisplayTimeValue;
            this.LargeViewDisplayTimeKind = entrys.LargeViewDisplayTimeKind;
            this.PatientCallDisplayTimeValue = entrys.PatientCallDisplayTimeValue;
            this.PatientCallDisplayTimeKind = entrys.PatientCallDisplayTimeKind;
        }
    }
}
