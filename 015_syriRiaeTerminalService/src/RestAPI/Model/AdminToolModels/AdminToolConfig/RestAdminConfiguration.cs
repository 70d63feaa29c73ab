#define NOTSUPPORTEDBYREG24

using syriRia.eTerminalService.Core.Model;
using syriRia.eTerminalService.Core.Model.Settings;
using static syriRia.eTerminalService.Datalayer.DataLayerManagerService;
using syriRia.eTerminalService.RestAPI.Controllers;
using syriRia.eTerminalService.RestAPI.Model.AdminToolModels.EditorPages;
using System;
using System.Collections.Generic;

namespace syriRia.eTerminalService.RestAPI.Model.AdminToolModels.AdminToolConfig
{
#if NOTSUPPORTEDBYREG24
    [NotSupportedForRegkeyBased24]
#endif
    public class RestAdminConfiguration : RestBaseEditorPage
    {
        public string ConfigEnvironmentID { get; set; }

        public string SignalR_LiveMonitorURL { get; set; }

        public string PraxisLogoURL { get; set; }


        public RestAdminConfiguration(eTFullServerConfig serverConfig, string configStateID, Func<string, IDictionary<string, string>> getTranslations, eTPluginInfos eTPluginMetaInfos) : base(serverConfig, configStateID, getTranslations, eTPluginMetaInfos)
        {
            this.ConfigStateID = configStateID;
        }

        public RestAdminConfiguration(string jsonConfig) : base(jsonConfig)
        {
        }

        public RestAdminConfiguration() : base()
        {
            
        }

        public override void OnFillPropertysByDTO(eTFullServerConfig config, Func<string, IDictionary<string, string>> getTranslations, eTPluginInfos eTPluginMetaInfos)
        {
            var envID = config.EnvConfig.EnvironmentID;

            this.PraxisLogoURL = ImageCenterController.GetCustomerLogoURL(envID);
            this.ConfigEnvironmentID = config.EnvConfig.EnvironmentID;
            this.SignalR_LiveMonitorURL = config.EnvConfig.LiveMonitorConnectionURL;

        }
        public override void OnApplyNewSettings(eTUIConfigState state, eTFullServerConfig targetConfigInstance)
        {
            //no implementation here... this page does not change the live server configuration
            return;
        }
        public override void OnFillPropertysByRestDTO(string jsonConfig)
        {
            return;
        }
    }
}
