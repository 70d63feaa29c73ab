/*
 * Serves as the base for the admin editor pages, fixing the two ways a page is built and the three
 * hooks each page implements. The config constructor stores the state ID and hands the server
 * config to OnFillPropertysByDTO. The JSON constructor reads only ConfigStateID itself and passes
 * the full text to OnFillPropertysByRestDTO. Both constructors call these abstract hooks before
 * any derived constructor body runs, and neither constructor calls OnApplyNewSettings.
 */
using syriRia.eTerminalService.Core.Model;
using syriRia.eTerminalService.Core.Model.Settings;
using static syriRia.eTerminalService.Datalayer.DataLayerManagerService;
using syriRia.eTerminalService.ExternalAPI;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Text.Json.Nodes;

namespace syriRia.eTerminalService.RestAPI.Model.AdminToolModels.EditorPages
{
    public abstract class RestBaseEditorPage
    {
        public string ConfigStateID { get; set; }

        public RestSettingsEntry<string> PageStatus_InfoMessage { get; set; }

        /// <summary>
        /// Returns false unless a page overrides it.
        /// </summary>
        public virtual bool GetSupportsSettingsStateMigration()
        {
            return false;
        }

        public RestBaseEditorPage(eTFullServerConfig serverConfig, string configStateID, Func<string, IDictionary<string, string>> getTranslations, eTPluginInfos eTPluginMetaInfos)
        {
            Converter.Disable<RestSettingsEntry<string>>(PageStatus_InfoMessage);
            ConfigStateID = configStateID;
            OnFillPropertysByDTO(serverConfig, getTranslations, eTPluginMetaInfos);
        }

        public RestBaseEditorPage(string jsonConfig)
        {
            // The anonymous template makes Newtonsoft read only ConfigStateID, which is left null
            // when the JSON has no such field.
            var anon = new { ConfigStateID = "" };
            var anonObj = JsonConvert.DeserializeAnonymousType(jsonConfig, anon);
            ConfigStateID = anonObj.ConfigStateID;
            OnFillPropertysByRestDTO(jsonConfig);
        }

        public abstract void OnFillPropertysByDTO(eTFullServerConfig config, Func<string, IDictionary<string, string>> getTranslations, eTPluginInfos eTPluginMetaInfos);
        public abstract void OnFillPropertysByRestDTO(string jsonConfig);
        public abstract void OnApplyNewSettings(eTUIConfigState state, eTFullServerConfig targetConfigInstance);

        public RestBaseEditorPage() { }

        /// <summary>
        /// Only when the data plugin subtype is medorganizerDataLayer does this store the
        /// not-supported notice as an available PageStatus_InfoMessage and return true; otherwise
        /// the message is left as it is and the method returns false.
        /// </summary>
        public bool SetPageNotSupportedStatusForMedOrgIf(eTPluginInfos eTPluginMetaInfos)
        {
            bool retVal = false;
            //medOrg
            if(eTPluginMetaInfos.DataPluginTerm.SubType == PluginSubTypeEnum.medorganizerDataLayer)
            {
                PageStatus_InfoMessage = "Diese Feature wird von medOrganizer nicht unterstützt.";
                Converter.Enable<RestSettingsEntry<string>>(PageStatus_InfoMessage);
                retVal = true;
            }

            return retVal;
        }
    }
}
