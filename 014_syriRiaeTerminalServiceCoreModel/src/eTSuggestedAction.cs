namespace syriRia.eTerminalService.Core.Model
{
    public enum eTSuggestedAction
    {
        Default = 0,
        ShowInitialsLoginPage = 1,
        ShowStatusFlowPage = 2, 
        ShowAdhocFlowPage = 3,
        ShowDetailPatientDataFlowPage = 4,
        FullFlowWithSendToReception = 5,

        // Other names of the values above, as the appointment search suggests them.
        ShowInfoPage = Default,
        GetInitials = ShowInitialsLoginPage,
        CreateRegistryEntry = ShowAdhocFlowPage,
        SelectExaminationID = ShowDetailPatientDataFlowPage,
        PatientSendsDirectionToReception = FullFlowWithSendToReception
    }
}
