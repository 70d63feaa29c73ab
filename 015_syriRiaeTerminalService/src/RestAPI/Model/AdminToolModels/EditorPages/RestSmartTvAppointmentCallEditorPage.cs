/*
 * Maps the UIWaitingRoomOptions section of the server config to an admin editor page and back. The
 * page holds the default news language as a dropdown, two font-size modifiers, and two durations,
 * each split into a number and a unit dropdown. OnFillPropertysByDTO reads the options into these
 * properties, and OnFillPropertysByRestDTO copies all of them from the client JSON.
 * OnApplyNewSettings then writes them back, joining each number and unit into one stored value.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using syriRia.eTerminalService.Core.Model;
using syriRia.eTerminalService.Core.Model.Settings;
using static syriRia.eTerminalService.Datalayer.DataLayerManagerService;
using Newtonsoft.Json;
using System.Text.Json.Serialization;

namespace syriRia.eTerminalService.RestAPI.Model.AdminToolModels.EditorPages
{
    public class RestSmartTvAppointmentCallEditorPage : RestBaseEditorPage
    {
        #region Propertys

        public RestSettingsEntry<List<RestSettingsDropDownEntry>> DefaultLanguage { get; set; }

        public RestSettingsEntry<int> UpdateTimeValue { get; set; }

        public RestSettingsEntry<List<RestSettingsDropDownEntry>> UpdateTimeKind { get; set; }

        public RestSettingsEntry<int> DisplayTimeValue { get; set; }

        public RestSettingsEntry<List<RestSettingsDropDownEntry>> DisplayTimeKind { get; set; }

        public RestSettingsEntry<double> LeftPanel_FontSizeModifier { get; set; }
        public RestSettingsEntry<double> RightPanel_FontSizeModifier { get; set; }

        #endregion

        #region Konstrukt / Override Methods

        public RestSmartTvAppointmentCallEditorPage(eTFullServerConfig serverConfig,
                                          string configStateID, 
                                          Func<string, IDictionary<string, string>> getTranslations, 
                                          eTPluginInfos eTPluginMetaInfos) : base(serverConfig, configStateID, getTranslations, eTPluginMetaInfos) { }
        public RestSmartTvAppointmentCallEditorPage(string jsonConfig) : base(jsonConfig) { }

        public RestSmartTvAppointmentCallEditorPage() { }

        public override void OnFillPropertysByDTO(eTFullServerConfig config,
                                                  Func<string, IDictionary<string, string>> getTranslations,
                                                  eTPluginInfos eTPluginMetaInfos)
        {
            eTPluginConfigFileUIWaitingRoomOptions uiWaitingroomOptions = config.EnvConfig.PluginConfig.UIWaitingRoomOptions;

            // Language names are shown in the server's current default UI language and looked up
            // in DynamicUILanguages by each allowed language's TranslationKey.
            string defaultLang = Utility.GetCurrentDefaultLangCode(config);


            // Adds one entry per allowed language and selects the one whose code equals
            // DefaultNewsLanguage. ServerMappingHelperValue carries the code back for
            // OnApplyNewSettings.
            DefaultLanguage = (config.EnvConfig.ClientConfig.AllowedLanguages)
                                    .Select(x => new RestSettingsDropDownEntry
                                    {
                                        Value = config.EnvConfig.ClientConfig.DynamicUILanguages[defaultLang][x.TranslationKey],
                                        Selected = x.LanguageCode == uiWaitingroomOptions.DefaultNewsLanguage,
                                        ServerMappingHelperValue = x.LanguageCode
                                    }).ToList();

            LeftPanel_FontSizeModifier = uiWaitingroomOptions.LeftPanel_FontSizeModifier;
            RightPanel_FontSizeModifier = uiWaitingroomOptions.RightPanel_FontSizeModifier;

            (int tmpTimeSpanValue, mdTimeSpanKind tmpTimeKindValue) tmpUpdateTimeValue = Utility.GetTimespanKindValue(uiWaitingroomOptions.UpdateNewsSourceTime);
            
            // GetTimespanKindValue splits UpdateNewsSourceTime into a count and a unit. The count
            // fills the number field, and the unit picks the selected dropdown entry.
            UpdateTimeValue = tmpUpdateTimeValue.tmpTimeSpanValue;
            // The first predicate marks the selected unit. The second filters which units are
            // offered, leaving out FixedDate.
            UpdateTimeKind = Utility.CreateTimespanKindEntrys(kind => kind == tmpUpdateTimeValue.tmpTimeKindValue,
                                                              kind => kind != mdTimeSpanKind.FixedDate).ToList();

            (int tmpTimeSpanValue, mdTimeSpanKind tmpTimeKindValue) tmpDisplayTimeValue = Utility.GetTimespanKindValue(uiWaitingroomOptions.DisplayNewsBeforeSwitch);
            // The same split, applied to DisplayNewsBeforeSwitch.
            DisplayTimeValue = tmpDisplayTimeValue.tmpTimeSpanValue;
            DisplayTimeKind = Utility.CreateTimespanKindEntrys(kind => kind == tmpDisplayTimeValue.tmpTimeKindValue,
                                                              kind => kind != mdTimeSpanKind.FixedDate).ToList();



        }

        public override void OnApplyNewSettings(eTUIConfigState state, eTFullServerConfig targetConfigInstance)
        {
            eTPluginConfigFileUIWaitingRoomOptions uiWaitingroomOptions = targetConfigInstance.EnvConfig.PluginConfig.UIWaitingRoomOptions;
            // Takes the language code of the first selected entry. If no entry is selected, the
            // result is null.
            uiWaitingroomOptions.DefaultNewsLanguage = DefaultLanguage.Value.Where(x => x.Selected).Select(x => x.ServerMappingHelperValue).FirstOrDefault();

            try
            {
                // Falls back to the first allowed language flagged IsDefault. Each
                // null-conditional step yields null when a link is missing, and any exception is
                // swallowed, which leaves the value from the selection step.
                if (string.IsNullOrEmpty(uiWaitingroomOptions.DefaultNewsLanguage))
                    uiWaitingroomOptions.DefaultNewsLanguage = targetConfigInstance?.EnvConfig?.ClientConfig?.AllowedLanguages?.Where(x => x.IsDefault)?.Select(x => x.LanguageCode)?.FirstOrDefault();
            }
            catch { }

            // The modifiers are copied as given, with no range applied here.
            uiWaitingroomOptions.LeftPanel_FontSizeModifier = this.LeftPanel_FontSizeModifier.Value;
            uiWaitingroomOptions.RightPanel_FontSizeModifier = this.RightPanel_FontSizeModifier.Value;

            // GetTimespanValue builds the stored value from the entered number and the unit
            // dropdown entries.
            uiWaitingroomOptions.UpdateNewsSourceTime = Utility.GetTimespanValue((int)UpdateTimeValue, UpdateTimeKind.Value);

            uiWaitingroomOptions.DisplayNewsBeforeSwitch = Utility.GetTimespanValue((int)DisplayTimeValue, DisplayTimeKind.Value);
        }


        public override void OnFillPropertysByRestDTO(string jsonConfig)
        {
            // Copies all seven properties, and OnApplyNewSettings reads each of them.
            RestSmartTvAppointmentCallEditorPage temp = JsonConvert.DeserializeObject<RestSmartTvAppointmentCallEditorPage>(jsonConfig);

            DefaultLanguage = temp.DefaultLanguage;

            LeftPanel_FontSizeModifier = temp.LeftPanel_FontSizeModifier;
            RightPanel_FontSizeModifier = temp.RightPanel_FontSizeModifier;

            UpdateTimeValue = temp.UpdateTimeValue;
            UpdateTimeKind = temp.UpdateTimeKind;

            DisplayTimeValue = temp.DisplayTimeValue;
            DisplayTimeKind = temp.DisplayTimeKind;
        }
        #endregion

    }
}
