namespace syriRia.eTerminalService.Core.Model
{
    public enum eTTargetDirectory
    {
        Default = 0,
        MediaStore = 1,
        PhyiciansImageStore = 2,
        FhirDocumentStore = 3,

        // The environment's settings folder and the folder its physician images are mapped from.
        ConfigRoot = 4,
        AutoMapPhysicianRootFolder = 5
    }
}
