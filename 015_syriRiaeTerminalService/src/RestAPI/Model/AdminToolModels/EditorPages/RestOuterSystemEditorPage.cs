/*
 * Abstract page base that adds no members to RestBaseEditorPage.
 */
using syriRia.eTerminalService.Core.Model.Settings;
using static syriRia.eTerminalService.Datalayer.DataLayerManagerService;

namespace syriRia.eTerminalService.RestAPI.Model.AdminToolModels.EditorPages
{
    public abstract class RestOuterSystemEditorPage : RestBaseEditorPage
    {
    }
}
