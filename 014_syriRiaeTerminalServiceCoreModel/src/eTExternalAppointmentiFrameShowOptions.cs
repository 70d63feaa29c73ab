namespace syriRia.eTerminalService.Core.Model
{
    public enum eTExternalAppointmentiFrameShowOptions
    {
        None = 0,
        ShowOnHomeScreen,
        ShowOnNextAppointmentScreen,
        ShowOnHomeScreenANDShowOnNextAppointmentScreen,

        // Other names of the values above.
        OnlyHomeScreen = ShowOnHomeScreen,
        OnlyNextAppointmentScreen = ShowOnNextAppointmentScreen,
        Both = ShowOnHomeScreenANDShowOnNextAppointmentScreen
    }
}
