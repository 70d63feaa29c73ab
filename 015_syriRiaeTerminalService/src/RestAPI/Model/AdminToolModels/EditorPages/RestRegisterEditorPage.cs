/*
 * Maps the patient registration settings of the plugin config to and from an editor page.
 * OnFillPropertysByDTO reads the birth-only login flag and the earliest and latest check-in time
 * spans, splitting each span into a number and a unit dropdown that offers only hours and minutes.
 * OnFillPropertysByRestDTO copies all eight properties from posted JSON. OnApplyNewSettings writes
 * back only the birth-only flag and the two rebuilt spans, so UseInitialsLogin, UseDatePicker and
 * UseDateInput affect nothing in the config.
 */
using syriRia.eTerminalService.Core.Model;
using syriRia.eTerminalService.Core.Model.Settings;
using static syriRia.eTerminalService.Datalayer.DataLayerManagerService;
using System;
using System.Collections.Generic;
using System.Linq;

namespace syriRia.eTerminalService.RestAPI.Model.AdminToolModels.EditorPages
{
    public class RestRegisterEditorPage : RestBaseEditorPage
    {
        /// <summary>
        /// Assigned straight from a bool and read back as one, which relies on RestSettingsEntry
        /// converting to and from its value type.
        /// </summary>
        public RestSettingsEntry<bool> UseOnlyBirthLogin { get; set; }
        /// <summary>
        /// Filled with the inverse of UsesBirthOnly and wrapped by Converter.Disable; never written
        /// back.
        /// </summary>
        public RestSettingsEntry<bool> UseInitialsLogin { get; set; }
        /// <summary>
        /// Both date options are filled with false through Converter.Disable and are not applied.
        /// </summary>
        public RestSettingsEntry<bool> UseDatePicker { get; set; }
        public RestSettingsEntry<bool> UseDateInput { get; set; }

        /// <summary>
        /// Together with EarliestRegistrationKind, it holds one time span as an amount plus a unit.
        /// </summary>
        public RestSettingsEntry<int> EarliestRegistrationValue { get; set; }
        public RestSettingsEntry<List<RestSettingsDropDownEntry>> EarliestRegistrationKind { get; set; }

        public RestSettingsEntry<int> LatestRegistrationValue { get; set; }
        public RestSettingsEntry<List<RestSettingsDropDownEntry>> LatestRegistrationKind { get; set; }

        public RestRegisterEditorPage(eTFullServerConfig? serverConfig,
                                      string configStateID,
                                      Func<string, IDictionary<string, string>> getTranslations,
                                      eTPluginInfos eTPluginMetaInfos) : base(serverConfig, configStateID, getTranslations, eTPluginMetaInfos)
        {
        }
        public RestRegisterEditorPage(string jsonConfig) : base(jsonConfig)
        {
        }
        public RestRegisterEditorPage() : base()
        {
        }

        #region OverrideMethods

        public override void OnFillPropertysByDTO(eTFullServerConfig config, Func<string, IDictionary<string, string>> getTranslations, eTPluginInfos eTPluginMetaInfos)
        {
            UseOnlyBirthLogin = config.EnvConfig.PluginConfig.LoginConfig.InitialsConfig.UsesBirthOnly;
            UseInitialsLogin = Converter.Disable<bool>(!config.EnvConfig.PluginConfig.LoginConfig.InitialsConfig.UsesBirthOnly);
            UseDatePicker = Converter.Disable<bool>(false);
            UseDateInput = Converter.Disable<bool>(false);

            // Item1 is the amount and Item2 the unit; if the helper returns (30, Minute), the
            // value shows 30 and Minute is marked selected.
            var earliestValue = Utility.GetTimespanKindValue(config.EnvConfig.PluginConfig.CheckinTimeMappings.DefaultNotBeforeThanPatientCheckinTime);
            EarliestRegistrationValue = earliestValue.Item1;
            // The filter limits the dropdown to Hour and Minute, and checkSelected marks the unit
            // that matches the stored span.
            EarliestRegistrationKind = Utility.CreateTimespanKindEntrys(checkSelected: (mdTimeSpanKind kind) => earliestValue.Item2 == kind,
                                                                        filter: (mdTimeSpanKind kind) => kind == mdTimeSpanKind.Hour || kind == mdTimeSpanKind.Minute).ToList();

            var latestValue = Utility.GetTimespanKindValue(config.EnvConfig.PluginConfig.CheckinTimeMappings.DefaultNotLaterThanPatientCheckinTime);
            LatestRegistrationValue = latestValue.Item1;
            LatestRegistrationKind = Utility.CreateTimespanKindEntrys(checkSelected: (mdTimeSpanKind kind) => latestValue.Item2 == kind,
                                                                         filter: (mdTimeSpanKind kind) => kind == mdTimeSpanKind.Hour || kind == mdTimeSpanKind.Minute).ToList();
        }

        public override void OnApplyNewSettings(eTUIConfigState? state, eTFullServerConfig? targetConfigInstance)
        {
            targetConfigInstance.EnvConfig.PluginConfig.LoginConfig.InitialsConfig.UsesBirthOnly = UseOnlyBirthLogin;
            // The span is rebuilt from the entered number and the unit dropdown list, replacing
            // the stored value.
            targetConfigInstance.EnvConfig.PluginConfig.CheckinTimeMappings.DefaultNotBeforeThanPatientCheckinTime =
                Utility.GetTimespanValue(EarliestRegistrationValue, EarliestRegistrationKind.Value);
            targetConfigInstance.EnvConfig.PluginConfig.CheckinTimeMappings.DefaultNotLaterThanPatientCheckinTime =
                Utility.GetTimespanValue(LatestRegistrationValue, LatestRegistrationKind.Value);
        }

        public override void OnFillPropertysByRestDTO(string jsonConfig)
        {
            // Unlike the apply step, this copies all eight properties, including those that are
            // display only.
            var instance = Newtonsoft.Json.JsonConvert.DeserializeObject<RestRegisterEditorPage>(jsonConfig);

            this.UseOnlyBirthLogin = instance.UseOnlyBirthLogin;
            this.UseInitialsLogin = instance.UseInitialsLogin;
            this.UseDatePicker = instance.UseDatePicker;
            this.UseDateInput = instance.UseDateInput;
            this.EarliestRegistrationValue = instance.EarliestRegistrationValue;
            this.EarliestRegistrationKind = instance.EarliestRegistrationKind;
            this.LatestRegistrationValue = instance.LatestRegistrationValue;
            this.LatestRegistrationKind = instance.LatestRegistrationKind;
        }

        #endregion
    }
}
