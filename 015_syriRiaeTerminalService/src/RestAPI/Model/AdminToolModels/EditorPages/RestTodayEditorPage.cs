/*
 * Maps display options from the client UI configuration to the admin tool's REST page and back.
 * OnFillPropertysByDTO reads the options into settings entries. OnFillPropertysByRestDTO copies
 * entries posted as JSON onto this instance. OnApplyNewSettings writes two of them back to the
 * target configuration, so the JSON fill must run before applying.
 */
#define NOTSUPPORTEDBYREG24

using syriRia.eTerminalService.Core.Model;
using syriRia.eTerminalService.Core.Model.Settings;
using static syriRia.eTerminalService.Datalayer.DataLayerManagerService;
using System;
using System.Collections.Generic;

namespace syriRia.eTerminalService.RestAPI.Model.AdminToolModels.EditorPages
{
    public class RestTodayEditorPage : RestBaseEditorPage
    {
        public RestSettingsEntry<bool> ShowPhysician { get; set; }

        public RestSettingsEntry<bool> ShowExaminationReason { get; set; }

        public RestSettingsEntry<bool> ShowExaminationRoom { get; set; }

        public RestSettingsEntry<bool> RoundUpAppointmentTime { get; set; }

        public RestTodayEditorPage(eTFullServerConfig serverConfig, string configStateID, Func<string, IDictionary<string, string>> getTranslations, eTPluginInfos eTPluginMetaInfos) : base(serverConfig, configStateID, getTranslations, eTPluginMetaInfos)
        {

        }

        public RestTodayEditorPage(string jsonConfig) : base(jsonConfig)
        {

        }

        public RestTodayEditorPage() : base()
        {
        }
        
        public override void OnFillPropertysByDTO(eTFullServerConfig config, Func<string, IDictionary<string, string>> getTranslations, eTPluginInfos eTPluginMetaInfos)
        {
            // Physician and room are offered only as disabled entries with the value false. No
            // configuration value backs them, and OnApplyNewSettings never writes them.
            ShowPhysician = Converter.Disable(false);
            // The bool option becomes a settings entry by implicit conversion, as does the
            // rounding flag below.
            ShowExaminationReason = config.EnvConfig.ClientConfig.UIOptions.ShowAppointmentNote;
            ShowExaminationRoom = Converter.Disable(false);
            RoundUpAppointmentTime = config.EnvConfig.ClientConfig.UIOptions.RoundAppointmentTimeToFull5Mins;
        }
        public override void OnApplyNewSettings(eTUIConfigState state, eTFullServerConfig targetConfigInstance)
        {
            // Reads .Value directly, so both entries must be present in the posted JSON. A missing
            // one stays null after OnFillPropertysByRestDTO, and this line then throws.
            targetConfigInstance.EnvConfig.ClientConfig.UIOptions.ShowAppointmentNote = this.ShowExaminationReason.Value;
            targetConfigInstance.EnvConfig.ClientConfig.UIOptions.RoundAppointmentTimeToFull5Mins = this.RoundUpAppointmentTime.Value;
        }

        public override void OnFillPropertysByRestDTO(string jsonConfig)
        {
            var restModel = Newtonsoft.Json.JsonConvert.DeserializeObject<RestTodayEditorPage>(jsonConfig);

            this.ShowPhysician = restModel.ShowPhysician;
            this.ShowExaminationReason = restModel.ShowExaminationReason;
            this.ShowExaminationRoom = restModel.ShowExaminationRoom;
            this.RoundUpAppointmentTime = restModel.RoundUpAppointmentTime;
        }
    }
}
