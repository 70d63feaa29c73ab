#define NOTSUPPORTEDBYREG24

using syriRia.eTerminalService.Configlayer.SQL;
using syriRia.eTerminalService.Core.Model;
using syriRia.eTerminalService.Core.Model.Settings;
using syriRia.eTerminalService.Datalayer;
using static syriRia.eTerminalService.Datalayer.DataLayerManagerService;
using Microsoft.AspNetCore.Mvc.RazorPages;
using Microsoft.Extensions.DependencyInjection;
using System;
using System.Collections.Generic;
using SQL = syriRia.eTerminalService.Configlayer.SQL;

namespace syriRia.eTerminalService.RestAPI.Model.AdminToolModels.EditorPages
{
#if NOTSUPPORTEDBYREG24
    [NotSupportedForRegkeyBased24]
#endif
    public class RestStartPageEditorPage : RestBaseEditorPage
    { 
        private const string CheckInButtonDescriptionKey = "HomeLoginButtonTitle";
        private const string CheckInButtonActionKey = "HomeLoginButtonText";

        private const string AdHocButtonDescriptionKey = "HomeRegisterButtonTitle";
        private const string AdHocButtonActionKey = "HomeRegisterButtonText";


        private const string RegisterButtonDescriptionKey = "AppointmentRegisterButtonTitle";
        private const string RegisterButtonActionKey = "AppointmentRegisterButtonText";


        public RestSettingsEntry<string> CheckInButtonDescription { get; set; }

        public RestSettingsEntry<string> CheckInButtonAction { get; set; }

        public RestSettingsEntry<bool> CheckInButtonEnabled { get; set; }

        public RestSettingsEntry<string> AdHocButtonDescription { get; set; }

        public RestSettingsEntry<string> AdHocButtonAction { get; set; }

        public RestSettingsEntry<bool> AdHocButtonEnabled { get; set; }

        public RestSettingsEntry<string> RegisterButtonDescription { get; set; }

        public RestSettingsEntry<string> RegisterButtonAction { get; set; }

        public RestSettingsEntry<bool> RegisterButtonEnabled { get; set; }

        public RestStartPageEditorPage(eTFullServerConfig serverConfig, string configStateID, Func<string, IDictionary<string, string>> getTranslations, eTPluginInfos eTPluginMetaInfos) : base(serverConfig, configStateID, getTranslations, eTPluginMetaInfos)
        {

        }

        public RestStartPageEditorPage(string jsonConfig) : base(jsonConfig)
        {

        }

        public RestStartPageEditorPage() : base()
        {
        }
        
        public override void OnFillPropertysByDTO(eTFullServerConfig config, Func<string, IDictionary<string, string>> getTranslations, eTPluginInfos eTPluginMetaInfos)
        {
            string langCode = Utility.GetCurrentDefaultLangCode(config);

            CheckInButtonDescription = (RestSettingsEntry<string>)config.EnvConfig.ClientConfig.StaticUILanguages[langCode][CheckInButtonDescriptionKey];
            CheckInButtonAction = (RestSettingsEntry<string>)config.EnvConfig.ClientConfig.StaticUILanguages[langCode][CheckInButtonActionKey];
            CheckInButtonEnabled = (RestSettingsEntry<bool>)config.EnvConfig.PluginConfig.LoginConfig.AllowInitialsMode;

            AdHocButtonDescription = (RestSettingsEntry<string>)config.EnvConfig.ClientConfig.StaticUILanguages[langCode][AdHocButtonDescriptionKey];
            AdHocButtonAction = (RestSettingsEntry<string>)config.EnvConfig.ClientConfig.StaticUILanguages[langCode][AdHocButtonActionKey];
            AdHocButtonEnabled = (RestSettingsEntry<bool>)(config.EnvConfig.PluginConfig.MaxAdhocAppointmentsPerDay > 0);

            RegisterButtonDescription = (RestSettingsEntry<string>)config.EnvConfig.ClientConfig.StaticUILanguages[langCode][RegisterButtonDescriptionKey];
            RegisterButtonAction = (RestSettingsEntry<string>)config.EnvConfig.ClientConfig.StaticUILanguages[langCode][RegisterButtonActionKey];
            RegisterButtonEnabled = (RestSettingsEntry<bool>)config.EnvConfig.PluginConfig.ExternalAppointmentiFrameShowOnHomeScreen;
        }
        public override void OnApplyNewSettings(eTUIConfigState state, eTFullServerConfig targetConfigInstance)
        {
            string langCode = Utility.GetCurrentDefaultLangCode(targetConfigInstance);

            targetConfigInstance.EnvConfig.ClientConfig.StaticUILanguages[langCode][CheckInButtonDescriptionKey] = this.CheckInButtonDescription;
            targetConfigInstance.EnvConfig.ClientConfig.StaticUILanguages[langCode][CheckInButtonActionKey] = this.CheckInButtonAction;
            targetConfigInstance.EnvConfig.PluginConfig.LoginConfig.AllowInitialsMode = this.CheckInButtonEnabled;

            targetConfigInstance.EnvConfig.ClientConfig.StaticUILanguages[langCode][AdHocButtonDescriptionKey] = this.AdHocButtonDescription;
            targetConfigInstance.EnvConfig.ClientConfig.StaticUILanguages[langCode][AdHocButtonActionKey] = this.AdHocButtonAction;

            if (this.AdHocButtonEnabled)
            {
                if (targetConfigInstance.EnvConfig.PluginConfig.MaxAdhocAppointmentsPerDay <= 0)
                {
                    targetConfigInstance.EnvConfig.PluginConfig.MaxAdhocAppointmentsPerDay = 10;
                }
            }
            else if (this.AdHocButtonEnabled == false)
            {
                targetConfigInstance.EnvConfig.PluginConfig.MaxAdhocAppointmentsPerDay = 0;
            }

            targetConfigInstance.EnvConfig.ClientConfig.StaticUILanguages[langCode][RegisterButtonDescriptionKey] = this.RegisterButtonDescription;
            targetConfigInstance.EnvConfig.ClientConfig.StaticUILanguages[langCode][RegisterButtonActionKey] = this.RegisterButtonAction;

            targetConfigInstance.EnvConfig.PluginConfig.ExternalAppointmentiFrameShowOnHomeScreen = RegisterButtonEnabled;
        }

        public override void OnFillPropertysByRestDTO(string jsonConfig)
        {
            var restModel = Newtonsoft.Json.JsonConvert.DeserializeObject<RestStartPageEditorPage>(jsonConfig);

            this.CheckInButtonDescription = restModel.CheckInButtonDescription;
            this.CheckInButtonAction = restModel.CheckInButtonAction;
            this.CheckInButtonEnabled = restModel.CheckInButtonEnabled;
            this.AdHocButtonDescription = restModel.AdHocButtonDescription;
            this.AdHocButtonAction = restModel.AdHocButtonAction;
            this.AdHocButtonEnabled = restModel.AdHocButtonEnabled;
            this.RegisterButtonDescription = restModel.RegisterButtonDescription;
            this.RegisterButtonAction = restModel.RegisterButtonAction;
            this.RegisterButtonEnabled = restModel.RegisterButtonEnabled;
        }
    }
}
