namespace syriRia.eTerminalService.Services.SignalR.SmartTV
{
    /// <summary>
    /// What a waiting-room TV shows: a patient call, text news or media news.
    /// </summary>
    public enum SignalRSmartTVDisplayMode
    {
        undefiend,
        PatientCall,
        TextNews,
        MediaNews
    }
}
