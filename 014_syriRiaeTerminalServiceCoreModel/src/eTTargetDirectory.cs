namespace syriRia.eTerminalService.Core.Model
{
    public enum eTTargetDirectory
    {
        Default = 0,
        MediaStore = 1,
        PhyiciansImageStore = 2,
        FhirDocumentStore = 3,

        // Other names of the values above, and the environment's settings folder and the folder its
        // physician images are mapped from.
        Filedata = FhirDocumentStore,
        Helper = MediaStore,
        PublicData = MediaStore,
        eTPhysicanImagesRootDir = PhyiciansImageStore,
        DataDirectory = PhyiciansImageStore,
        ConfigRoot = 4,
        AutoMapPhysicianRootFolder = 5
    }
}
