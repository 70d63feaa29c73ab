/*
 * Maps message settings between the server config and the admin tool: whether users see a message
 * tab, the text-length and per-session limits, and the list of message categories. The tab flag
 * has no field of its own; it is read as MaxUserMessagesPerSession being above zero and written
 * back by forcing that value. Categories are shown with their text in the default language. On
 * apply, each category is saved under an existing or newly allocated translation key before the
 * whole category list is replaced.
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
    public class RestMessageEditorPage : RestBaseEditorPage
    {
        public RestSettingsEntry<bool> ShowMessageTab { get; set; }
        public RestSettingsEntry<int> MaxMessageTextLength { get; set; }
        public RestSettingsEntry<int> MaxMessageAmount { get; set; }
        public RestSettingsEntry<List<RestSettingsListEntry>> MessageCategoryList { get; set; }



        public RestMessageEditorPage(eTFullServerConfig serverConfig, string configStateID, Func<string, IDictionary<string, string>> getTranslations, eTPluginInfos eTPluginMetaInfos) : base(serverConfig, configStateID, getTranslations, eTPluginMetaInfos)
        {
        }

        public RestMessageEditorPage(string jsonConfig) : base(jsonConfig)
        {
        }

        public RestMessageEditorPage()
        {

        }

        public override void OnFillPropertysByDTO(eTFullServerConfig config, Func<string, IDictionary<string, string>> getTranslations, eTPluginInfos eTPluginMetaInfos)
        {
            string defaultLang = Utility.GetCurrentDefaultLangCode(config);

            // Options without a MessageIdentifier are skipped. The display text is the
            // default-language value returned by getTranslations, or null when that language has
            // no entry.
            var msgCategorys = config.EnvConfig.PluginConfig.MessageSendOptions.Where(x => !string.IsNullOrEmpty(x.MessageIdentifier)).Select(x =>
            {
                string displayValue = getTranslations(x.TranslationKey).Where(b => b.Key == defaultLang).Select(c => c.Value).FirstOrDefault();

                return new { Key = x.MessageIdentifier, DisplayValue = displayValue };
            }).ToList();

            // For example, 0 or -1 messages per session hides the tab, while 3 shows it.
            ShowMessageTab = config.EnvConfig.ClientConfig.UIOptions.MaxUserMessagesPerSession <= 0 ? false : true;
            MaxMessageTextLength = config.EnvConfig.PluginConfig.MaxInfoMessageLenght;
            MaxMessageAmount = config.EnvConfig.ClientConfig.UIOptions.MaxUserMessagesPerSession;
            MessageCategoryList = msgCategorys.Select(x => new RestSettingsListEntry() { Key = x.Key, DisplayValue = x.DisplayValue }).ToList();
        }
        public override void OnApplyNewSettings(eTUIConfigState state, eTFullServerConfig targetConfigInstance)
        {
            targetConfigInstance.EnvConfig.ClientConfig.UIOptions.MaxUserMessagesPerSession = MaxMessageTextLength;
            targetConfigInstance.EnvConfig.PluginConfig.MaxInfoMessageLenght = MaxMessageTextLength;
            targetConfigInstance.EnvConfig.ClientConfig.UIOptions.MaxUserMessagesPerSession = MaxMessageAmount;

            // The amount has already been written, so the tab flag overrides it here. A hidden tab
            // forces 0. A shown tab with an amount of 0 gets 5, so that reading the config back
            // still reports the tab as shown.
            if (!ShowMessageTab)
            {
                targetConfigInstance.EnvConfig.ClientConfig.UIOptions.MaxUserMessagesPerSession = 0;
            }
            else if (ShowMessageTab && targetConfigInstance.EnvConfig.ClientConfig.UIOptions.MaxUserMessagesPerSession == 0)
            {
                targetConfigInstance.EnvConfig.ClientConfig.UIOptions.MaxUserMessagesPerSession = 5;
            }


            string defaultLang = Utility.GetCurrentDefaultLangCode(targetConfigInstance);

            List<eTPluginConfigFileMessageSendOption> newMsgCategorys = new List<eTPluginConfigFileMessageSendOption>();

            // Entries with an empty Key are dropped. The rest reuse the translation key of an
            // existing category with the same identifier, or else take a new key with the "cus-"
            // prefix from the plugin languages.
            foreach (var msgCategory in this.MessageCategoryList.Value)
            {
                if (!string.IsNullOrEmpty(msgCategory.Key))
                {
                    string existingKey = targetConfigInstance.EnvConfig.PluginConfig.MessageSendOptions.Where(x => x.MessageIdentifier == msgCategory.Key).Select(x => x.TranslationKey).FirstOrDefault();

                    if (string.IsNullOrEmpty(existingKey))
                    {
                        existingKey = Utility.GetNextFreeTranslationKey("cus-", targetConfigInstance.EnvConfig.PluginConfig.Languages);
                    }

                    // Only the default-language text is supplied for the category's translation
                    // key.
                    var dic = new Dictionary<string, string>()
                    {
                        { defaultLang, msgCategory.DisplayValue }
                    };

                    Utility.AddOrUpdateKeysToDic(existingKey, dic, targetConfigInstance.EnvConfig.PluginConfig.Languages);

                    newMsgCategorys.Add(new eTPluginConfigFileMessageSendOption() { TranslationKey = existingKey, MessageIdentifier = msgCategory.Key });
                }
            }

            // Categories left out of the posted list vanish from MessageSendOptions, but their
            // entries in Languages are not removed by this method.
            targetConfigInstance.EnvConfig.PluginConfig.MessageSendOptions = newMsgCategorys;
        }

        public override void OnFillPropertysByRestDTO(string jsonConfig)
        {
            // All four entries come from the posted JSON. OnApplyNewSettings reads
            // MessageCategoryList.Value, so that entry must be set by then.
            RestMessageEditorPage entrys = JsonConvert.DeserializeObject<RestMessageEditorPage>(jsonConfig);
            this.ShowMessageTab = entrys.ShowMessageTab;
            this.MaxMessageTextLength = entrys.MaxMessageTextLength;
            this.MaxMessageAmount = entrys.MaxMessageAmount;
            this.MessageCategoryList = entrys.MessageCategoryList;
        }
    }
}
