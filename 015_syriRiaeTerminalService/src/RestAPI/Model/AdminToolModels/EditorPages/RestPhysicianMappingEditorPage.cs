using Microsoft.Extensions.DependencyInjection;
using syriRia.eTerminalService.Configlayer;
using syriRia.eTerminalService.Core.Model;
using syriRia.eTerminalService.Core.Model.Settings;
using syriRia.eTerminalService.Datalayer;
using static syriRia.eTerminalService.Datalayer.DataLayerManagerService;
using syriRia.eTerminalService.RestAPI.Controllers;
using Microsoft.Extensions.Configuration;
using Newtonsoft.Json;

namespace syriRia.eTerminalService.RestAPI.Model.AdminToolModels.EditorPages;

/// <summary>
/// Editor page for the physician mapping: merges locally configured mappings with physicians
/// reported by the practice system and writes changes back into the plugin's physician config.
/// </summary>
public class RestPhysicianMappingEditorPage : RestBaseEditorPage
{
    #region public API

    public RestSettingsEntry<RestAdminPhyicanMapEntry> DefaultPhysician { get; set; }

    public RestSettingsEntry<List<RestAdminPhyicanMapEntry>> PhysicianList { get; set; }


    public RestSettingsEntry<bool> AutoAssignPicture { get; set; }


    public RestSettingsEntry<string> AutoAssignPictureServerFolderPath { get; set; }

    public RestSettingsEntry<bool> GeneratePhysicianImageIfNotSet { get; set; }


    public RestSettingsEntry<bool> OverwriteMissingEntries { get; set; }

    #endregion

    public RestPhysicianMappingEditorPage(eTFullServerConfig serverConfig, string configStateID, Func<string, IDictionary<string, string>> getTranslations, eTPluginInfos eTPluginMetaInfos)
        : base(serverConfig, configStateID, getTranslations, eTPluginMetaInfos)
    {
    }

    public RestPhysicianMappingEditorPage(string jsonConfig)
        : base(jsonConfig)
    {
    }

    public RestPhysicianMappingEditorPage()
        : base()
    {
    }

    #region override methods

    /// <summary>
    /// Builds the page from the stored config. Local entries come first, so a local mapping wins
    /// over a remote physician with the same ID.
    /// </summary>
    public override void OnFillPropertysByDTO(eTFullServerConfig config, Func<string, IDictionary<string, string>> getTranslations, eTPluginInfos eTPluginMetaInfos)
    {
        var envId = config.EnvConfig.EnvironmentID;
        var token = eTAuthToken.CreateInternalUsage(envId);
        var mappingConfig = config.EnvConfig.PluginConfig.PhysiciansConfig;

        this.AutoAssignPicture = (RestSettingsEntry<bool>)mappingConfig.ShouldTryAutoMapPhysicianImagesIfNotSet;
        this.AutoAssignPictureServerFolderPath = (RestSettingsEntry<string>)mappingConfig.AutoMapPhysicianRootFolder;
        this.GeneratePhysicianImageIfNotSet = (RestSettingsEntry<bool>)mappingConfig.GeneratePhysicianImageIfNotSet;
        this.OverwriteMissingEntries = (RestSettingsEntry<bool>)mappingConfig.OverwriteAllMissingMappingsWithDefault;

        var dataService = AppContextService._ServiceProvider.GetService<IDataLayerService>();

        // Only the first 10 remote physicians (offset 0, count 10) are fetched, so further
        // physicians never appear as new rows here.
        var remotePList = dataService.GetPluginPhysicans(token, 0L, 10L);
        var localPList = mappingConfig.PhysicianMappings;


        // The first local entry flagged IsDefault becomes the default physician. With no such
        // entry, FirstOrDefault yields null before the cast.
        this.DefaultPhysician = (RestSettingsEntry<RestAdminPhyicanMapEntry>)
            localPList.Where(x => x.IsDefault)
            .Select(x => new RestAdminPhyicanMapEntry(envId, x))
            .FirstOrDefault();


        var physisansVal = new List<RestAdminPhyicanMapEntry>();

        foreach (var pEntry in localPList)
        {
            // Null entries and the default entry are left out, so the default shows only in
            // DefaultPhysician and not twice.
            if ((pEntry is null) || pEntry.IsDefault)
            {
                // skipp empty or default entry!
                continue;
            }
            physisansVal.Add(new RestAdminPhyicanMapEntry(envId, pEntry));
        }


        // Remote physicians are appended only when no local entry has the same PhysicianID. For
        // example, with local IDs {1,2} and remote {2,3}, the list becomes 1,2,3.
        foreach (var remoteP in remotePList)
        {
            if (physisansVal.Where(x => x.PhysicianID == remoteP.PhysicianID).Any() == false)
            {
                physisansVal.Add(new RestAdminPhyicanMapEntry(envId, remoteP));
            }
        }

        this.PhysicianList = (RestSettingsEntry<List<RestAdminPhyicanMapEntry>>)physisansVal;
    }


    /// <summary>
    /// Writes the page back. The option flags are copied as is, but mappings are only added or
    /// renamed, never removed.
    /// </summary>
    public override void OnApplyNewSettings(eTUIConfigState state, eTFullServerConfig targetConfigInstance)
    {
        var envId = state.EnvironmentID;
        var token = eTAuthToken.CreateInternalUsage(envId);


        var dataService = AppContextService._ServiceProvider.GetService<IDataLayerService>();
        var serverConfigDataLayer = AppContextService._ServiceProvider.GetService<IDepartmentsConfigDataLayer>();

        var remotePList = dataService.GetPluginPhysicans(token, 0L, 10L);
        var localPList = targetConfigInstance.EnvConfig.PluginConfig.PhysiciansConfig;

        localPList.ShouldTryAutoMapPhysicianImagesIfNotSet = (bool)this.AutoAssignPicture;
        localPList.AutoMapPhysicianRootFolder = (string)this.AutoAssignPictureServerFolderPath;
        localPList.GeneratePhysicianImageIfNotSet = (bool)this.GeneratePhysicianImageIfNotSet;
        localPList.OverwriteAllMissingMappingsWithDefault = (bool)this.OverwriteMissingEntries;

        var rootFolder =
            serverConfigDataLayer.GetStorageDirectory(targetConfigInstance.EnvConfig.EnvironmentID,
                eTTargetDirectory.PhyiciansImageStore);

        // The default entry is merged first into the entry marked IsDefault. A page without a
        // default physician leaves the mappings as they are.
        if (DefaultPhysician?.Value != null)
        {
            localPList.PhysicianMappings = AddOrUpdatePEntry(rootFolder, localPList.PhysicianMappings, (RestAdminPhyicanMapEntry)DefaultPhysician, true);
        }

        // Only entries whose name differs from the stored local name, or without one from the
        // remote name for the same ID, are saved. Rows unknown on both sides, or unchanged, are
        // not written.
        var changedPhysicans = this.GetChangedPhysicans(this.PhysicianList.Value, remotePList, localPList.PhysicianMappings);

        foreach (var changedPhysican in changedPhysicans)
        {
            localPList.PhysicianMappings = AddOrUpdatePEntry(rootFolder, localPList.PhysicianMappings, changedPhysican);
        }
    }


    /// <summary>
    /// Returns a new list with the entry merged by PhysicianID: a new mapping is appended, or an
    /// existing one gets the new name. src is copied first, but a matched mapping object is changed
    /// in place. The default entry is merged into the mapping marked IsDefault, as a default is
    /// stored without its ID, and any other entry into a mapping that is not the default.
    /// </summary>
    private IEnumerable<eTPluginConfigFilePhysicanMapping> AddOrUpdatePEntry(string rootFolder, IEnumerable<eTPluginConfigFilePhysicanMapping> src, RestAdminPhyicanMapEntry entry, bool isDefaultEntry = false)
    {
        var dstList = src.ToList();

        // The first match wins if several mappings share an ID.
        var tmp = dstList.Where(x => isDefaultEntry ? x.IsDefault : !x.IsDefault && x.PhysicianID == entry.PhysicianID).FirstOrDefault();

        if (tmp is null)
        {
            tmp = new eTPluginConfigFilePhysicanMapping()
            {
                IsDefault = isDefaultEntry,
                PhysicianID = entry.PhysicianID,
                PhysicianName = entry.PhysicianName,
            };

            dstList.Add(tmp);
        }
        else
        {
            tmp.PhysicianName = entry.PhysicianName;
        }

        return dstList;
    }

    public override void OnFillPropertysByRestDTO(string jsonConfig)
    {
        // Reads the edited values from the posted JSON into a temporary instance. Fields missing
        // from the JSON arrive as null.
        var rzInstance = JsonConvert.DeserializeObject<RestPhysicianMappingEditorPage>(jsonConfig);

        this.DefaultPhysician = rzInstance.DefaultPhysician;
        this.PhysicianList = rzInstance.PhysicianList;
        this.AutoAssignPicture = rzInstance.AutoAssignPicture;
        this.AutoAssignPictureServerFolderPath = rzInstance.AutoAssignPictureServerFolderPath;
        this.GeneratePhysicianImageIfNotSet = rzInstance.GeneratePhysicianImageIfNotSet;
        this.OverwriteMissingEntries = rzInstance.OverwriteMissingEntries;
    }

    #endregion


    #region INTERNALS

    /// <summary>
    /// Picks the incoming rows whose PhysicianName differs from the local mapping (not the default)
    /// with the same PhysicianID, or, without one, from the known remote name.
    /// </summary>
    private List<RestAdminPhyicanMapEntry> GetChangedPhysicans(List<RestAdminPhyicanMapEntry> incomming, IEnumerable<eTPhysican> knownEntrys, IEnumerable<eTPluginConfigFilePhysicanMapping> localEntrys)
    {
        var physisansVal = new List<RestAdminPhyicanMapEntry>();

        foreach (var inElement in incomming)
        {
            var known = localEntrys
                .Where(x => !x.IsDefault && x.PhysicianID == inElement.PhysicianID)
                .Select(x => x.PhysicianName)
                .FirstOrDefault()
                ?? knownEntrys
                .Where(x => x.PhysicianID == inElement.PhysicianID)
                .Select(x => x.PhysicianName)
                .FirstOrDefault();

            if ((known != null) && (known != inElement.PhysicianName))
            {
                physisansVal.Add(inElement);
            }
        }

        return physisansVal;
    }

    #endregion
}
