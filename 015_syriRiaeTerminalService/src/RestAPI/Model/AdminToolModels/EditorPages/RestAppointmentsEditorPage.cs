/*
 * Moves the appointment settings between the server configuration and a REST page model, with each
 * setting wrapped in a RestSettingsEntry. Building from a config runs the base constructor, which
 * calls OnFillPropertysByDTO. Building from JSON runs the base JSON constructor, which sets
 * ConfigStateID and then calls OnFillPropertysByRestDTO. OnApplyNewSettings writes the page back
 * into a target config. Four of the six entries make that round trip; ShowAppointmentTab and
 * ShowFutureAppointments are only filled from Converter.Disable and are never written back.
 */
using syriRia.eTerminalService.Core.Model;
using syriRia.eTerminalService.Core.Model.Settings;
using static syriRia.eTerminalService.Datalayer.DataLayerManagerService;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace syriRia.eTerminalService.RestAPI.Model.AdminToolModels.EditorPages
{
    public class RestAppointmentsEditorPage : RestBaseEditorPage
    {
        public RestSettingsEntry<bool> ShowAppointmentTab { get; set; }
        public RestSettingsEntry<bool> ShowApointmentInfo { get; set; }
        public RestSettingsEntry<bool> RoundUpAppointmentTime { get; set; }
        public RestSettingsEntry<string> AppointmentCalendarPath { get; set; }
        public RestSettingsEntry<bool> ShowArrangeAppointmentButton { get; set; }
        public RestSettingsEntry<bool> ShowFutureAppointments { get; set; }

        /// <summary>
        /// The body is empty because the base constructor has already filled every entry through
        /// the OnFillPropertysByDTO override, which runs before this body.
        /// </summary>
        public RestAppointmentsEditorPage(eTFullServerConfig serverConfig, string configStateID, Func<string, IDictionary<string, string>> getTranslations, eTPluginInfos eTPluginMetaInfos) : base(serverConfig, configStateID, getTranslations, eTPluginMetaInfos)
        {
        }

        public RestAppointmentsEditorPage(string jsonConfig) : base(jsonConfig)
        {
        }

        /// <summary>
        /// Newtonsoft builds its copy through this constructor when OnFillPropertysByRestDTO
        /// deserializes, so that copy does not go through the base JSON path again.
        /// </summary>
        public RestAppointmentsEditorPage() 
        { 
        }

        public override void OnFillPropertysByDTO(eTFullServerConfig config, Func<string, IDictionary<string, string>> getTranslations, eTPluginInfos eTPluginMetaInfos)
        {
            ShowAppointmentTab = Converter.Disable<bool>(true);
            ShowApointmentInfo = config.EnvConfig.ClientConfig.UIOptions.ShowAppointmentNote;
            RoundUpAppointmentTime = config.EnvConfig.ClientConfig.UIOptions.RoundAppointmentTimeToFull5Mins;
            AppointmentCalendarPath = config.EnvConfig.PluginConfig.ExternalAppointmentiFrameURL;
            ShowArrangeAppointmentButton = config.EnvConfig.PluginConfig.ExternalAppointmentiFrameShowOnNextAppointmentScreen;
            ShowFutureAppointments = Converter.Disable<bool>(true);
        }

        public override void OnApplyNewSettings(eTUIConfigState state, eTFullServerConfig targetConfigInstance)
        {
            // Each entry must be non-null here, since converting it back to the plain value reads
            // its Value.
            targetConfigInstance.EnvConfig.ClientConfig.UIOptions.ShowAppointmentNote = ShowApointmentInfo;
            targetConfigInstance.EnvConfig.ClientConfig.UIOptions.RoundAppointmentTimeToFull5Mins = RoundUpAppointmentTime;
            targetConfigInstance.EnvConfig.PluginConfig.ExternalAppointmentiFrameURL = AppointmentCalendarPath;
            targetConfigInstance.EnvConfig.PluginConfig.ExternalAppointmentiFrameShowOnNextAppointmentScreen = ShowArrangeAppointmentButton;
        }

        public override void OnFillPropertysByRestDTO(string jsonConfig)
        {
            // A second instance is deserialized and its entries are copied over; an entry absent
            // from the JSON stays null.
            var obj = JsonConvert.DeserializeObject<RestAppointmentsEditorPage>(jsonConfig);
            ShowAppointmentTab = obj.ShowAppointmentTab;
            ShowApointmentInfo = obj.ShowApointmentInfo;
            RoundUpAppointmentTime = obj.RoundUpAppointmentTime;
            AppointmentCalendarPath = obj.AppointmentCalendarPath;
            ShowArrangeAppointmentButton = obj.ShowArrangeAppointmentButton;
            ShowFutureAppointments = obj.ShowFutureAppointments;
        }
    }
}
