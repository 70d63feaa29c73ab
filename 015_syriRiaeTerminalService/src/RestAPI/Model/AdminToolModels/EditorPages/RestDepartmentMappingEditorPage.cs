/*
 * An editor page whose three hooks do nothing, so it holds only ConfigStateID and
 * PageStatus_InfoMessage, and applying it leaves the target config unchanged. It has only the
 * implicit parameterless constructor, so it never runs the base constructors that call the hooks.
 */
using syriRia.eTerminalService.Core.Model;
using syriRia.eTerminalService.Core.Model.Settings;
using static syriRia.eTerminalService.Datalayer.DataLayerManagerService;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace syriRia.eTerminalService.RestAPI.Model.AdminToolModels.EditorPages
{
    public class RestDepartmentMappingEditorPage : RestBaseEditorPage
    {
        public override void OnApplyNewSettings(eTUIConfigState state, eTFullServerConfig targetConfigInstance)
        {
        }

        public override void OnFillPropertysByDTO(eTFullServerConfig config, Func<string, IDictionary<string, string>> getTranslations, eTPluginInfos eTPluginMetaInfos)
        {
        }

        public override void OnFillPropertysByRestDTO(string jsonConfig)
        {
        }
    }
}
