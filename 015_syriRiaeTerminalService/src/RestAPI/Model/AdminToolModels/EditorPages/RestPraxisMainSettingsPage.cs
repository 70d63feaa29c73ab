/*
 * Moves practice-level settings between the server configuration and the REST editor page.
 * OnFillPropertysByDTO reads the customer name from the UI options and builds the logo URL from
 * the environment ID. OnApplyNewSettings writes back only the name. OnFillPropertysByRestDTO
 * copies both properties from posted JSON.
 */
using syriRia.eTerminalService.Core.Model;
using syriRia.eTerminalService.Core.Model.Settings;
using static syriRia.eTerminalService.Datalayer.DataLayerManagerService;
using syriRia.eTerminalService.RestAPI.Controllers;
using Newtonsoft.Json;

namespace syriRia.eTerminalService.RestAPI.Model.AdminToolModels.EditorPages;

public class RestPraxisMainSettingsPage : RestBaseEditorPage
{
    #region public API

    public RestSettingsEntry<string> PraxisName { get; set; }

    public RestSettingsEntry<string> PraxisLogoURL { get; set; }

    #endregion

    public RestPraxisMainSettingsPage(eTFullServerConfig serverConfig, string configStateID, Func<string, IDictionary<string, string>> getTranslations, eTPluginInfos eTPluginMetaInfos)
        : base(serverConfig, configStateID, getTranslations, eTPluginMetaInfos)
    {
    }

    public RestPraxisMainSettingsPage(string jsonConfig)
        : base(jsonConfig)
    {
    }

    public RestPraxisMainSettingsPage()
        : base()
    {
    }

    #region override methods

    public override void OnFillPropertysByDTO(eTFullServerConfig config, Func<string, IDictionary<string, string>> getTranslations, eTPluginInfos eTPluginMetaInfos)
    {
        var envId = config.EnvConfig.EnvironmentID;

        this.PraxisName = (RestSettingsEntry<string>)config.EnvConfig.ClientConfig.UIOptions.CustomerName;
        // The logo URL is derived from the environment ID only for display, so edits to it in the
        // page have no effect on the configuration.
        this.PraxisLogoURL = (RestSettingsEntry<string>)ImageCenterController.GetCustomerLogoURL(envId);
    }


    public override void OnApplyNewSettings(eTUIConfigState state, eTFullServerConfig targetConfigInstance)
    {
        // PraxisLogoURL is left out here; the customer name is the only value this page changes.
        targetConfigInstance.EnvConfig.ClientConfig.UIOptions.CustomerName = (string)this.PraxisName;
    }

    public override void OnFillPropertysByRestDTO(string jsonConfig)
    {
        // Deserializes into a separate instance and copies its properties, because an object
        // cannot replace itself.
        var rzInstance = JsonConvert.DeserializeObject<RestPraxisMainSettingsPage>(jsonConfig);

        this.PraxisName = rzInstance.PraxisName;
        this.PraxisLogoURL = rzInstance.PraxisLogoURL;
    }

    #endregion
}
