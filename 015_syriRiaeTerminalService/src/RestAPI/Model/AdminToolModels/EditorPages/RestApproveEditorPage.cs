/*
 * Carries the single setting ShowMissingPatientcardNotice between
 * PluginConfig.ShowPatientCardExpiredInformation and a REST page model. The config constructor
 * fills it through OnFillPropertysByDTO, the JSON constructor through OnFillPropertysByRestDTO,
 * and OnApplyNewSettings copies it back into a target config.
 */
using syriRia.eTerminalService.Core.Model;
using syriRia.eTerminalService.Core.Model.Settings;
using static syriRia.eTerminalService.Datalayer.DataLayerManagerService;
using syriRia.eTerminalService.ExternalAPI;
using Microsoft.Extensions.Configuration;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace syriRia.eTerminalService.RestAPI.Model.AdminToolModels.EditorPages
{
    public class RestApproveEditorPage : RestBaseEditorPage
    {
        public RestSettingsEntry<bool> ShowMissingPatientcardNotice { get; set; }

        public RestApproveEditorPage(eTFullServerConfig serverConfig, string configStateID, Func<string, IDictionary<string, string>> getTranslations, eTPluginInfos eTPluginMetaInfos) : base(serverConfig, configStateID, getTranslations, eTPluginMetaInfos)
        {
        }

        public RestApproveEditorPage(string jsonConfig) : base(jsonConfig)
        {
        }

        /// <summary>
        /// The JsonConvert call in OnFillPropertysByRestDTO builds its copy through this
        /// constructor rather than the JSON one.
        /// </summary>
        public RestApproveEditorPage()
        {
        }

        public override void OnFillPropertysByDTO(eTFullServerConfig config, Func<string, IDictionary<string, string>> getTranslations, eTPluginInfos eTPluginMetaInfos)
        {
            ShowMissingPatientcardNotice = config.EnvConfig.PluginConfig.ShowPatientCardExpiredInformation;
        }

        public override void OnApplyNewSettings(eTUIConfigState state, eTFullServerConfig targetConfigInstance)
        {
            // Converting the entry back to the plain value reads its Value, so a page filled from
            // JSON that lacked this field throws a NullReferenceException here.
            targetConfigInstance.EnvConfig.PluginConfig.ShowPatientCardExpiredInformation = ShowMissingPatientcardNotice;
        }

        public override void OnFillPropertysByRestDTO(string jsonConfig)
        {
            var obj = JsonConvert.DeserializeObject<RestApproveEditorPage>(jsonConfig);
            ShowMissingPatientcardNotice = obj.ShowMissingPatientcardNotice;
        }
    }
}
