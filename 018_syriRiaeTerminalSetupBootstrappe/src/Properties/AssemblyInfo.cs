using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;
using syriRia.eTerminal.SetupBootstrapperApplication;

// Names the class that Burn's managed host creates from this assembly (see BootstrapperCore.config).
[assembly: BootstrapperApplication(typeof(SetupBootstrapper))]
