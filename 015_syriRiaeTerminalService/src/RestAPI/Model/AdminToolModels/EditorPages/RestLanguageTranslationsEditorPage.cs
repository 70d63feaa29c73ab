/*
 * Exposes the server's full translation table to the admin tool and writes edited translations
 * back. OnFillPropertysByDTO builds a language dropdown with the default language preselected and
 * flattens FullTranslationDictionary into lists of entries per outer key. OnFillPropertysByRestDTO
 * loads posted JSON into both entries. OnApplyNewSettings then rebuilds the nested dictionary from
 * those lists and replaces the target config's table as a whole.
 */
using syriRia.eTerminalService.Core.Model;
using syriRia.eTerminalService.Core.Model.Settings;
using static syriRia.eTerminalService.Datalayer.DataLayerManagerService;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;

namespace syriRia.eTerminalService.RestAPI.Model.AdminToolModels.EditorPages
{
    public class RestLanguageTranslationsEditorPage : RestBaseEditorPage
    {
        public RestSettingsEntry<List<RestSettingsDropDownEntry>> AvailableLanguages { get; set; }
        public RestSettingsEntry<Dictionary<string, List<RestSettingsTranslationEntry>>> AvailableTranslations { get; set; }

        public RestLanguageTranslationsEditorPage(eTFullServerConfig serverConfig, string configStateID, Func<string, IDictionary<string, string>> getTranslations, eTPluginInfos eTPluginMetaInfos) : base(serverConfig, configStateID, getTranslations, eTPluginMetaInfos)
        {
        }

        public RestLanguageTranslationsEditorPage(string jsonConfig) : base(jsonConfig)
        {
        }

        public RestLanguageTranslationsEditorPage()
        {
        }

        public override void OnFillPropertysByDTO(eTFullServerConfig config, Func<string, IDictionary<string, string>> getTranslations, eTPluginInfos eTPluginMetaInfos)
        {
            string defaultLang = Utility.GetCurrentDefaultLangCode(config);

            // Labels come from the default language's UI dictionary, so each allowed language's
            // TranslationKey must exist there. Key and ServerMappingHelperValue both hold the
            // language code.
            AvailableLanguages = config.EnvConfig.ClientConfig.AllowedLanguages
                .Select(x => new RestSettingsDropDownEntry()
                {
                    Key = x.LanguageCode,
                    Value = config.EnvConfig.ClientConfig.DynamicUILanguages[defaultLang][x.TranslationKey],
                    Selected = x.LanguageCode == defaultLang,
                    ServerMappingHelperValue = x.LanguageCode
                })
                .ToList();

            // Outer keys are kept, and each inner pair becomes an entry with the inner key in
            // ServerMappingHelperValue; for example outer X holding {k1: v1} becomes X ->
            // [{ServerMappingHelperValue k1, Value v1}].
            AvailableTranslations = config.EnvConfig.FullTranslationDictionary.ToDictionary(x => x.Key, x => x.Value.Select(z => new RestSettingsTranslationEntry() { ServerMappingHelperValue = z.Key, Value = z.Value }).ToList());

        }
        public override void OnApplyNewSettings(eTUIConfigState state, eTFullServerConfig targetConfigInstance)
        {
            // This reverses the flattening from OnFillPropertysByDTO. A repeated
            // ServerMappingHelperValue within one list makes ToDictionary throw ArgumentException.
            // Any key absent from the posted lists is no longer in the config afterwards.
            targetConfigInstance.EnvConfig.FullTranslationDictionary = AvailableTranslations.Value.ToDictionary(x => x.Key, x => x.Value.ToDictionary(z => z.ServerMappingHelperValue, z => z.Value));
        }

        public override void OnFillPropertysByRestDTO(string jsonConfig)
        {
            RestLanguageTranslationsEditorPage entrys = JsonConvert.DeserializeObject<RestLanguageTranslationsEditorPage>(jsonConfig);
            this.AvailableLanguages = entrys.AvailableLanguages;
            this.AvailableTranslations = entrys.AvailableTranslations;
        }

        /// <summary>
        /// Holds one translated string together with the inner dictionary key it is stored under.
        /// </summary>
        public class RestSettingsTranslationEntry
        {
            public string Value { get; set; }
            public string ServerMappingHelperValue { get; set; }
        }

    }
}
