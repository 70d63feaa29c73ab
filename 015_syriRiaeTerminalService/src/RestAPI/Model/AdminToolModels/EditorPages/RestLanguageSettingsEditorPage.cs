/*
 * Builds the admin tool's language settings page from the server config and fills it back from
 * posted JSON. OnFillPropertysByDTO turns the allowed languages into a dropdown labelled in the
 * current default language. It also sets an empty placeholder for the languages manager. Both
 * entries are wrapped by Converter.Disable.
 */
using syriRia.eTerminalService.Core.Model;
using syriRia.eTerminalService.Core.Model.Settings;
using static syriRia.eTerminalService.Datalayer.DataLayerManagerService;
using Microsoft.AspNetCore.SignalR;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;

namespace syriRia.eTerminalService.RestAPI.Model.AdminToolModels.EditorPages
{
    public class RestLanguageSettingsEditorPage : RestBaseEditorPage
    {
        public RestSettingsEntry<List<RestSettingsDropDownEntry>> DefaultLanguage {get; set; }
        public RestSettingsEntry<object> LanguagesManager { get; set; }


        public RestLanguageSettingsEditorPage(eTFullServerConfig serverConfig, string configStateID, Func<string, IDictionary<string, string>> getTranslations, eTPluginInfos eTPluginMetaInfos) : base(serverConfig, configStateID, getTranslations, eTPluginMetaInfos)
        {
        }

        public RestLanguageSettingsEditorPage(string jsonConfig) :base(jsonConfig)
        {   
        }

        public RestLanguageSettingsEditorPage()
        {

        }

        public override void OnFillPropertysByDTO(eTFullServerConfig config, Func<string, IDictionary<string, string>> getTranslations, eTPluginInfos eTPluginMetaInfos)
        {
            string defaultLang = Utility.GetCurrentDefaultLangCode(config);
            // Each allowed language becomes one entry, labelled by looking up its TranslationKey
            // in the default language's UI dictionary, so both keys must be present there. The
            // preselected entry is the one matching the waiting room's DefaultNewsLanguage rather
            // than the default UI language. ServerMappingHelperValue carries the language code.
            DefaultLanguage = Converter.Disable(config.EnvConfig.ClientConfig.AllowedLanguages.Select(x => new RestSettingsDropDownEntry() { Value = config.EnvConfig.ClientConfig.DynamicUILanguages[defaultLang][x.TranslationKey], Selected = x.LanguageCode == config.EnvConfig.PluginConfig.UIWaitingRoomOptions.DefaultNewsLanguage, ServerMappingHelperValue = x.LanguageCode }).ToList());
            LanguagesManager = Converter.Disable(new object());
        }
        public override void OnApplyNewSettings(eTUIConfigState state, eTFullServerConfig targetConfigInstance)
        {
        }

        public override void OnFillPropertysByRestDTO(string jsonConfig)
        {
            // A whole page instance is deserialized, but only these two entries are copied onto
            // this one.
            RestLanguageSettingsEditorPage entrys = JsonConvert.DeserializeObject<RestLanguageSettingsEditorPage>(jsonConfig);
            this.DefaultLanguage = entrys.DefaultLanguage;
            this.LanguagesManager = entrys.LanguagesManager;
        }
    }
}
