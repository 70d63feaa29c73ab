namespace syriRia.eTerminal.SetupBootstrapperApplication.MultiInstance
{
    /// <summary>
    /// Windows Installer result of one package run, as the MSI launcher reports it.
    /// </summary>
    public enum MsiError
    {
        ERROR_SUCCESS = 0
    }
}
