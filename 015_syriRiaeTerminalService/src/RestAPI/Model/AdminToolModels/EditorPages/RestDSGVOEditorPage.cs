/*
 * Carries the DSGVO settings between the server config and a REST page model, using the same
 * construction path as the other editor pages. Most entries map directly onto DSGVOConfig fields.
 * The checkbox description instead lives in DynamicUILanguages, keyed first by the default
 * language code from Utility.GetCurrentDefaultLangCode and then by HyperlinkTranslationKey.
 * DsgvoPDFURL is filled through Converter.Disable, yet OnApplyNewSettings still writes it back.
 */
using syriRia.eTerminalService.Core.Model;
using syriRia.eTerminalService.Core.Model.Settings;
using static syriRia.eTerminalService.Datalayer.DataLayerManagerService;
using MimeKit.Cryptography;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace syriRia.eTerminalService.RestAPI.Model.AdminToolModels.EditorPages
{
    public class RestDSGVOEditorPage : RestBaseEditorPage
    {
        public RestSettingsEntry<bool> ShowDsgvoCheckbox { get; set; }
        public RestSettingsEntry<string> DsgvoCheckboxDescription { get; set; }
        public RestSettingsEntry<bool> ShowDsgvoInTab { get; set; }
        public RestSettingsEntry<string> DsgvoPDFURL { get; set; }
        public RestSettingsEntry<string> DsgvoMarkdownText { get; set; }

        public RestDSGVOEditorPage(eTFullServerConfig serverConfig, string configStateID, Func<string, IDictionary<string, string>> getTranslations, eTPluginInfos eTPluginMetaInfos) : base(serverConfig, configStateID, getTranslations, eTPluginMetaInfos)
        {
        }

        public RestDSGVOEditorPage(string jsonConfig) : base(jsonConfig)
        {
        }

        public RestDSGVOEditorPage()
        { 
        }

        public override void OnFillPropertysByDTO(eTFullServerConfig config, Func<string, IDictionary<string, string>> getTranslations, eTPluginInfos eTPluginMetaInfos)
        {
            var currDefaultLangCode = Utility.GetCurrentDefaultLangCode(config);
            ShowDsgvoCheckbox = config.EnvConfig.DSGVOConfig.DisplayDSGVO_Client;
            // The lookup needs a language marked default in AllowedLanguages and an entry for
            // HyperlinkTranslationKey under it; GetCurrentDefaultLangCode gives null when no
            // language is marked default.
            DsgvoCheckboxDescription = config.EnvConfig.DSGVOConfig.DynamicUILanguages[currDefaultLangCode][config.EnvConfig.DSGVOConfig.HyperlinkTranslationKey];
            ShowDsgvoInTab = config.EnvConfig.DSGVOConfig.OpenDSGVOInExtraTab;
            DsgvoPDFURL = Converter.Disable<string>(config.EnvConfig.DSGVOConfig.ExternalDSGVOPDFiFrameURL);
            DsgvoMarkdownText = config.EnvConfig.DSGVOConfig.DSGVOMarkdownText;
        }

        public override void OnApplyNewSettings(eTUIConfigState state, eTFullServerConfig targetConfigInstance)
        {
            // The language code comes from the target config, so the description is stored under
            // that config's default language, which need not match the config the page was filled
            // from.
            var currDefaultLangCode = Utility.GetCurrentDefaultLangCode(targetConfigInstance);

            targetConfigInstance.EnvConfig.DSGVOConfig.DisplayDSGVO_Client = ShowDsgvoCheckbox;
            targetConfigInstance.EnvConfig.DSGVOConfig.DynamicUILanguages[currDefaultLangCode][targetConfigInstance.EnvConfig.DSGVOConfig.HyperlinkTranslationKey] = DsgvoCheckboxDescription;
            targetConfigInstance.EnvConfig.DSGVOConfig.OpenDSGVOInExtraTab = ShowDsgvoInTab;
            targetConfigInstance.EnvConfig.DSGVOConfig.ExternalDSGVOPDFiFrameURL = DsgvoPDFURL;
            targetConfigInstance.EnvConfig.DSGVOConfig.DSGVOMarkdownText = DsgvoMarkdownText;
        }

        public override void OnFillPropertysByRestDTO(string jsonConfig)
        {
            // Copies all five entries from a deserialized copy; a field missing from the JSON
            // leaves its entry null, and OnApplyNewSettings cannot convert a null entry back.
            var obj = JsonConvert.DeserializeObject<RestDSGVOEditorPage>(jsonConfig);
            ShowDsgvoCheckbox = obj.ShowDsgvoCheckbox;
            DsgvoCheckboxDescription = obj.DsgvoCheckboxDescription;
            ShowDsgvoInTab = obj.ShowDsgvoInTab;
            DsgvoPDFURL = obj.DsgvoPDFURL;
            DsgvoMarkdownText = obj.DsgvoMarkdownText;
        }
    }
}
