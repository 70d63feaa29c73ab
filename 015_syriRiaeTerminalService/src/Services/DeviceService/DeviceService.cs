/*
 * Discovers card reader, barcode and printer devices through device managers, enables the ones the
 * configuration allows, turns patient events from input devices into client notifications, and
 * sends export content to active printers. InitAsync works out a configuration for each
 * environment and passes it to InitEnvironmentAsync, which sets up the input managers and then the
 * export managers. Each manager that has configured devices is initialized, subscribed to events
 * if it is an input manager, and asked for its devices; the ones that match are enabled and added
 * to mActiveDevices. The manager lists and mActiveDevices are shared by every later
 * initialization. TryExecuteDeviceActionAsync depends on initialization having run, because it
 * looks up managers and devices in that shared state.
 */
using syriRia.eTerminalService.Configlayer;
using syriRia.eTerminalService.Core.Model;
using syriRia.eTerminalService.Core.Model.Device;
using syriRia.eTerminalService.Datalayer;
using syriRia.eTerminalService.Devices.BarcodeDevice;
using syriRia.eTerminalService.Devices.CardReaderDevice;
using syriRia.eTerminalService.Devices.Common;
using syriRia.eTerminalService.Devices.Common.EventArgs;
using syriRia.eTerminalService.Devices.Common.Model;
using syriRia.eTerminalService.Devices.Common.Model.Export;
using syriRia.eTerminalService.Devices.PrinterDevice;
using syriRia.eTerminalService.ExternalAPI.Core;
using syriRia.eTerminalService.ExternalAPI.Services;
using syriRia.eTerminalService.ExternalAPI.Services.Model;
using syriRia.eTerminalService.Services.ClientSrv;
using Microsoft.AspNetCore.Identity;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection.Metadata;
using System.Threading.Tasks;
using DataTypes = syriRia.eTerminalService.Core.Model.Device.DataTypes;

namespace syriRia.eTerminalService.Services.DeviceService
{
    /// <summary>
    /// Lets callers find the devices mapped to a session token and send export content to one of
    /// them.
    /// </summary>
    public interface IDeviceService 
    {
        bool IsRunning { get; }

        /// <summary>
        /// Can return null when no device matches; that case is logged.
        /// </summary>
        eTServiceDevice GetFirstMappedDevices(eTAuthToken token, eTDeviceType filter = eTDeviceType.undefiend);

        /// <summary>
        /// The default filter, undefiend, applies no device type filter.
        /// </summary>
        IEnumerable<eTServiceDevice> GetMappedDevices(eTAuthToken token, eTDeviceType filter = eTDeviceType.undefiend);

        bool TryExecuteDeviceAction(eTServiceDevice device, IEnumerable<eTDeviceExportContentBase> data);
        Task<bool> TryExecuteDeviceActionAsync(eTServiceDevice device, IEnumerable<eTDeviceExportContentBase> data);
    }

    public class DeviceService : IeTerminalBackgroundService , IDeviceService
    {
        private readonly ILogger<DeviceService> _logger;
        private readonly IDepartmentsConfigDataLayer _Config;
        private readonly IClientManagerService _ClientManagerService;
        private readonly IClientAPINotificationService _NotificationManager;
        private readonly SessionManager _SessionManager;
        /// <summary>
        /// Set only through the private setter; this class never assigns it.
        /// </summary>
        public bool IsRunning { get; private set; }
        /// <summary>
        /// Created on the first initialization and then reused, so later environments initialize
        /// the same manager instances again.
        /// </summary>
        private IEnumerable<IInputDeviceManager>? mActiveInputDeviceManagers;
        private IEnumerable<IExportDeviceManager>? mActiveExportDeviceManagers;
        /// <summary>
        /// Filled during initialization with every device that was enabled; this class only adds to
        /// it, never removes.
        /// </summary>
        private List<IDevice>? mActiveDevices;
        /// <summary>
        /// Stays null until Init sets it, which decides whether InitAsync covers all active
        /// environments or only the state's environment.
        /// </summary>
        private eTUIConfigState? mCurrentState;
        /// <summary>
        /// Keeps the handler subscribed to each input manager so a later initialization can
        /// unsubscribe it before adding a new one. Without it, every initialization would stack
        /// another subscription and each device event would raise repeated notifications.
        /// </summary>
        private readonly Dictionary<IInputDeviceManager, EventHandler<DeviceNotificationEventArgs>> mInputHandlers = new Dictionary<IInputDeviceManager, EventHandler<DeviceNotificationEventArgs>>();

        public DeviceService(ILogger<DeviceService> logger
            , SessionManager manager
            , IDepartmentsConfigDataLayer configDataLayer
            , IClientManagerService clientManager
            , IClientAPINotificationService notificationService)
        {
            _logger = logger;
            _SessionManager = manager;
            _Config = configDataLayer;
            _ClientManagerService = clientManager;
            _NotificationManager = notificationService;

            _logger.LogDebug("[DeviceService] TODO: Fix above code comment");
        }

        /// <summary>
        /// With no stored state, it initializes each active environment from the config layer in
        /// sequence. Otherwise it initializes only the environment of the stored state.
        /// </summary>
        public async Task InitAsync()
        {
            if (this.mCurrentState == null)
            {
                var entries = _Config.GetAllActiveEnvironments();
                foreach (var entry in entries)
                {
                    string envID = entry.EnvironmentID;

                    eTDevicesConfiguration conf = GetConfiguration(envID);

                    await InitEnvironmentAsync(envID, conf);
                }
            }
            else
            {
                eTDevicesConfiguration conf = GetConfiguration(mCurrentState.EnvironmentID);

                await InitEnvironmentAsync(mCurrentState.EnvironmentID, conf);
            }
        }

        /// <summary>
        /// Stores the new state and starts InitAsync without awaiting it, so this returns before
        /// any manager has been initialized again.
        /// </summary>
        private void Init(eTUIConfigState state)
        {
            _logger.LogInformation("[DeviceService] Settings changed... reload");

            this.mCurrentState = state;

            Task t = InitAsync();
        }                    

        public eTServiceDevice GetFirstMappedDevices(eTAuthToken token, eTDeviceType filter = eTDeviceType.undefiend)
        {
            // The null-conditional only matters if GetMappedDevices returns null; as shown, it
            // returns a query.
            var tmp = GetMappedDevices(token, filter);
            var device = tmp?.FirstOrDefault();

            if (device == null)
            {
                // The token is serialized only so it can be written to the error log.
                string tempToken = Newtonsoft.Json.JsonConvert.SerializeObject(token);

                _logger.LogError($"[DeviceService] No device for {tempToken} Kind: {filter}");
            }

            return device;
        }

        /// <summary>
        /// Prefers devices mapped to the caller's client and falls back to every enabled device
        /// when none are mapped. For example, suppose the client is unknown. Then
        /// client?.eTerminalClientID is null, the IsNullOrEmpty check rules out every entry, and
        /// the fallback returns all four enabled devices. A PrinterDevice filter then cuts that
        /// down to the single printer entry.
        /// </summary>
        public IEnumerable<eTServiceDevice> GetMappedDevices(eTAuthToken token, eTDeviceType filter = eTDeviceType.undefiend)
        {
            // The session reference is used only for its EnvironmentID.
            eTSessionReference sessionRef = this._SessionManager.GetStatsReference(token);
            eTClient? client = _ClientManagerService.TryGetClientByAuthToken(token);

            eTDevicesConfiguration conf = GetConfiguration(sessionRef.EnvironmentID);
            // The IsNullOrEmpty check keeps entries with no client ID from matching a null client
            // ID.
            var devices = conf.DeviceConfigurations
                .Where(x => x.Enabled && !string.IsNullOrEmpty(x.eTerminalClientID) && x.eTerminalClientID == client?.eTerminalClientID)
                .Select(x => x.Device);

            // Count() runs the deferred query, so the mapping filter is evaluated here and again
            // later whenever it is enumerated.
            if (devices.Count() == 0)
            {
                devices = conf.DeviceConfigurations
                .Where(x => x.Enabled)
                .Select(x => x.Device);
            }

            // eTDeviceType.undefiend means no type filter.
            if (filter != eTDeviceType.undefiend)
            {
                devices = devices.Where(x => x.DeviceType == filter);
            }

            _logger.LogInformation($"[DeviceService] GetMappedDevices: {devices?.Count()} - {filter}");


            // Returned as a deferred query over conf, so callers evaluate the filters each time
            // they enumerate it.
            return devices;
        }

        public bool TryExecuteDeviceAction(eTServiceDevice device, IEnumerable<eTDeviceExportContentBase> data)
        {
            // Waits for the async version and returns its result.
            var t = TryExecuteDeviceActionAsync(device, data);

            return t.Result;
        }
        /// <summary>
        /// Returns false for a null device, for a device type that has no export manager, or for a
        /// device that was not enabled during initialization. Otherwise it returns what the manager
        /// reports.
        /// </summary>
        public async Task<bool> TryExecuteDeviceActionAsync(eTServiceDevice device, IEnumerable<eTDeviceExportContentBase> data)
        {
            bool success = false;

            if (device == null)
            {
                _logger.LogError("No device passed for export action...");
                return success;
            }

            // Only printer devices resolve to a manager; see GetManagerByType.
            IExportDeviceManager? manager = this.GetManagerByDevice(device);
            // Finds the device by DeviceID among the ones enabled during initialization and takes
            // the first match.
            IDevice? exdevice = this.mActiveDevices.Where(x => x.DeviceID == device.DeviceID).FirstOrDefault();

            if (manager != null && exdevice != null)
            {
                _logger.LogInformation($"[DeviceService] do device export action -> {manager} -> {exdevice?.DeviceDisplayName}");

                // The conversion is lazy, so elements are converted only when the manager
                // enumerates them.
                var convData = ConvertDeviceExportData(data);
                success = await manager.ExecuteDeviceActionAsync(exdevice, convData);
            }
            else
            {
                _logger.LogError($"[DeviceService] do device export action -> {manager} -> DEVICE NOT FOUND IN ACTIVE List {device.DeviceID}");
            }


            return success;
        }

        private async Task InitEnvironmentAsync(string envID, eTDevicesConfiguration config)
        {   
            // The list is created once and kept, so devices from several environments collect in
            // the same list.
            if (this.mActiveDevices == null)
            {
                this.mActiveDevices = new List<IDevice>();
            }

            // Input managers are set up before export managers, which means input handlers are in
            // place before any printer is enabled.
            await InitInputDeviceManagersAsync(envID, config);
            await InitExportDeviceManagersAsync(envID, config);
        }
        private async Task InitInputDeviceManagersAsync(string envID, eTDevicesConfiguration config)
        {
            if (this.mActiveInputDeviceManagers == null)
            {
                // Both input managers are created only on the first call; later calls initialize
                // the same instances again.
                this.mActiveInputDeviceManagers =
                    new List<IInputDeviceManager>()
                    {
                        new CardReaderDeviceManager()
                        ,new BarcodeReaderDeviceManager()
                    };
            }

            await InitDeviceManagersAsync(this.mActiveInputDeviceManagers, envID, config);
        }
        private async Task InitExportDeviceManagersAsync(string envID, eTDevicesConfiguration config)
        {
            if (this.mActiveExportDeviceManagers == null)
            {
                this.mActiveExportDeviceManagers =
                    new List<IExportDeviceManager>()
                    {
                        new PrinterDeviceManager()
                    };
            }

            await InitDeviceManagersAsync(this.mActiveExportDeviceManagers, envID, config);
        }
        /// <summary>
        /// Skips any manager whose device type has no enabled entry in config. Otherwise it
        /// initializes the manager, swaps its event handler if it is an input manager, asks it for
        /// devices, and enables the matching ones.
        /// </summary>
        private async Task InitDeviceManagersAsync(IEnumerable<IDeviceManagerBase> managers, string envID, eTDevicesConfiguration config)
        {
            foreach (var manager in managers)
            {
                _logger.LogInformation("[DeviceService] Try init Manager: " + manager.ManagerName);
                if (ManagerHasConfigActiceDevices(manager, config))
                {
                    _logger.LogInformation("[DeviceService] Manager has devices from conf: " + manager.ManagerName);

                    // The manager receives this service's logger.
                    manager.Init(_logger);

                    _logger.LogInformation("[DeviceService] Manager init done: " + manager.ManagerName);

                    // The environment ID is captured in the handler, so events are resolved
                    // against the environment that last set up the manager.
                    if (manager is IInputDeviceManager imanager)
                    {

                        // The earlier handler has to be removed by the same delegate instance that
                        // was added, which is why it is looked up in the dictionary.
                        if (mInputHandlers.TryGetValue(imanager, out var oldHandler))
                        {
                            imanager.OnDeviceDataChanged -= oldHandler;
                        }
                        // The lambda captures envID, so events from this manager are resolved
                        // against the environment that last set it up.
                        mInputHandlers[imanager] = (s, ev) => OnDeviceDataChanged(s, envID, ev);
                        imanager.OnDeviceDataChanged += mInputHandlers[imanager];

                    }

                    var devices = await manager.GetAvailableDevicesAsync();

                    _logger.LogInformation("[DeviceService] Manager get devices done: " + manager.ManagerName + " - " + devices?.Count());
                    if (devices != null)
                    {
                        // Exact type comparison: a subclass of one of these managers would match
                        // no branch, and its devices would not be registered.
                        if (manager.GetType() == typeof(CardReaderDeviceManager))
                        {
                            await RegisterDeviceByTypeAsync(manager, config, devices, eTDeviceType.CardReaderDevice);
                        }
                        else if (manager.GetType() == typeof(BarcodeReaderDeviceManager))
                        {
                            await RegisterDeviceByTypeAsync(manager, config, devices, eTDeviceType.BarcodeDevice);
                        }
                        else if (manager.GetType() == typeof(PrinterDeviceManager))
                        {
                            await RegisterDeviceByTypeAsync(manager, config, devices, eTDeviceType.PrinterDevice);
                        }

                    }
                    else
                    {
                        _logger.LogWarning("[DeviceService] " + manager.ManagerName + " Devices not found...");
                    }

                }

            }

        }

        /// <summary>
        /// Enables the devices that the manager reports as available and that config enables for
        /// the given type. For example, suppose config enables two barcode IDs and the manager
        /// reports three devices, two of them available. If one of those two has a configured ID,
        /// exactly that one is enabled and recorded.
        /// </summary>
        private async Task RegisterDeviceByTypeAsync(IDeviceManagerBase manager, eTDevicesConfiguration config, IEnumerable<IDevice> devices, eTDeviceType type)
        {
            // This query is deferred and is evaluated again on each Contains call inside the
            // filter below.
            var enableDevicesByConfig =
                               
                        config.DeviceConfigurations.Where(
                            x => x.Enabled && x.Device.DeviceType == type
                        ).Select(x => x.Device.DeviceID);

            var availableDevices = devices
                     .Where(x => x.IsAvailable);

            var AvailableAndEnableds = availableDevices
                .Where(x => enableDevicesByConfig.Contains(x.DeviceID))
                .ToList();

            _logger.LogInformation("[DeviceService] Manager Enable State: " + manager.ManagerName + " B1: " + enableDevicesByConfig?.Count() + ", B2: " + availableDevices?.Count() + ", B3: " + AvailableAndEnableds?.Count());

            foreach (var device in AvailableAndEnableds)
            {

                await manager.EnableDeviceAsync(device);
                // No check is made for an existing entry; TryExecuteDeviceActionAsync uses the
                // first entry whose DeviceID matches.
                this.mActiveDevices.Add(device);

                _logger.LogInformation("[DeviceService] -> " + manager.ManagerName + " Activate -> " + device.DeviceDisplayName);
            }
        }

        /// <summary>
        /// Finds the device's configuration entry for the captured environment, then builds a
        /// notification for that entry's client. Only events whose exact type is
        /// PatientDeviceNotificationEventArgs produce a notification; any other event type only
        /// reaches the final log line.
        /// </summary>
        private void OnDeviceDataChanged(object? sender, string envID, DeviceNotificationEventArgs e)
        {
            var config = GetConfiguration(envID);
            var dconfig = config.DeviceConfigurations.Where(x => x.Device.DeviceID == e.Device.DeviceID).FirstOrDefault();

            ClientNotificationData? notifyData = null;
            if (e.GetType() == typeof(PatientDeviceNotificationEventArgs))
            {
                var ev = (PatientDeviceNotificationEventArgs)e;
                // The device state becomes a client status through GetStatus; for example, Reading
                // becomes Wait.
                var status = GetStatus(ev.DeviceState);

                // In code-only mode the event data is passed on unchanged as the login code, with
                // no patient fields.
                if (ev.IsCodeOnly)
                {
                    notifyData = new ClientNotificationData()
                    {
                        CodeLoginData = ev.Data
                        , CodeLoginMode = extLoginCodeMode.ePatientUCC
                        , Status = status
                        , StatusMessage = string.Empty
                    };

                }
                else
                {
                    // Copies the patient fields from the event; a missing birth date becomes
                    // DateTime.MinValue.
                    var p = new eTPatient();
                    p.ID = ev?.Patient?.ID;
                    p.FirstName = ev?.Patient?.Vorname;
                    p.Name = ev?.Patient?.Nachname;
                    p.Birth = ev?.Patient?.Geburtsdatum?.Date ?? DateTime.MinValue;

                    // The login code is derived from the patient built above and is sent in place
                    // of raw card data.
                    string code = eTCodeHelper.GenerateCodeByInitialsAndBirth(p);

                    notifyData = new ClientNotificationData()
                    {
                        CodeLoginData = code
                        ,
                        CodeLoginMode = extLoginCodeMode.ePatientUCC
                        ,
                        PatientID = p.ID
                        ,
                        PatientBirth = p.Birth
                        ,
                        PatientInitials = p.Initials
                        ,
                        Status = status
                        ,
                        StatusMessage = string.Empty
                    };
                }
                
            }

            if (notifyData != null)
            {
                // The notification goes to the client ID stored on the matching device
                // configuration entry.
                this._NotificationManager.FireClientAPIState(dconfig.eTerminalClientID, notifyData);
            }

            // The result is logged for every event, including events that produced no
            // notification.
            _logger.LogError($"DC: {dconfig?.eTerminalClientID}, CS: {notifyData?.Status} PAT: {notifyData?.PatientID} -> {notifyData?.PatientInitials} -> {notifyData?.PatientBirth}");
        }
        private IEnumerable<ExportContentBase> ConvertDeviceExportData(IEnumerable<eTDeviceExportContentBase> data)
        {
            // Deferred: each element is converted only when the result is enumerated.
            return data.Select(x => Convert(x));
        }
        /// <summary>
        /// Chooses the export type by the exact runtime type of the element; any other type,
        /// including subclasses, gives null.
        /// </summary>
        private ExportContentBase Convert(eTDeviceExportContentBase element)
        {
            if (element.GetType() == typeof(DataTypes.eTDeviceExportDataString))
            {
                var temp = (DataTypes.eTDeviceExportDataString)element;
                return new ExportContentString()
                {
                    Bold = temp.Bold
                    , Center = temp.Center
                    , LineOffset = temp.LineOffset
                    , Text = temp.Text
                    , Y_Offset = temp.Y_Offset
                    , Size =  (mdFontSize)temp.Size
                };
            }
            else if (element.GetType() == typeof(DataTypes.eTDeviceExportDataQRCode))
            {
                var temp = (DataTypes.eTDeviceExportDataQRCode)element;
                return new ExportContentQRCode()
                {
                    Center = temp.Center
                    ,
                    ImageContent = temp.ImageContent
                    ,
                    StringContent = temp.StringContent
                    ,
                    Y_Offset = temp.Y_Offset
                    ,
                    Size = temp.Size
                };
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Ready becomes Inserted, Removed stays Removed, Error stays Error and Reading becomes
        /// Wait. Any other state is reported as Error.
        /// </summary>
        private ClientNotificationStatus GetStatus(DeviceStatus status)
        {
            switch (status)
            {
                case DeviceStatus.Ready:
                    return ClientNotificationStatus.Inserted;
                case DeviceStatus.Removed:
                    return ClientNotificationStatus.Removed;
                case DeviceStatus.Error:
                    return ClientNotificationStatus.Error;
                case DeviceStatus.Reading:
                    return ClientNotificationStatus.Wait;
            }

            return ClientNotificationStatus.Error;
        }

        private IExportDeviceManager? GetManagerByDevice(eTServiceDevice device)
        {
            // A null device or a missing type falls back to undefiend, for which no manager is
            // returned.
            var dType = device?.DeviceType ?? eTDeviceType.undefiend;
            var manager = GetManagerByType(dType);

            return manager;
        }

        /// <summary>
        /// Only printers have an export manager. Every other type, including undefiend, yields null.
        /// </summary>
        private IExportDeviceManager? GetManagerByType(eTDeviceType dType)
        {
            
            if (dType == eTDeviceType.PrinterDevice)
            {
                // The manager is looked up by its ManagerName, so this works only while the
                // printer manager reports a name equal to nameof(PrinterDeviceManager).
                var printerManager = mActiveExportDeviceManagers.Where(x => x.ManagerName == nameof(PrinterDeviceManager)).FirstOrDefault();
                return printerManager;
            }

            return null;
        }

        /// <summary>
        /// Matches on ManagerName, not on the runtime type. A manager whose name fits none of the
        /// three cases returns false and is skipped during initialization.
        /// </summary>
        private bool ManagerHasConfigActiceDevices(IDeviceManagerBase manager, eTDevicesConfiguration config)
        {
            switch (manager.ManagerName)
            {
                case nameof(CardReaderDeviceManager):
                    {
                        return config.DeviceConfigurations.Any(x => x.Enabled && x.Device.DeviceType == eTDeviceType.CardReaderDevice);
                    }
                case nameof(BarcodeReaderDeviceManager):
                    {
                        return config.DeviceConfigurations.Any(x => x.Enabled && x.Device.DeviceType == eTDeviceType.BarcodeDevice);
                    }
                case nameof(PrinterDeviceManager):
                    {
                        return config.DeviceConfigurations.Any(x => x.Enabled && x.Device.DeviceType == eTDeviceType.PrinterDevice);
                    }
            }

            return false;
        }

        /// <summary>
        /// Builds the same four device entries for any envID, because envID is not read here. Every
        /// entry is mapped to the client ID of the first connected client.
        /// </summary>
        private eTDevicesConfiguration GetConfiguration(string envID)
        {
            var clients = this._NotificationManager.GetConnectedClientInfos();
            // With no connected client, c1 is null and every entry gets a null client ID, so
            // GetMappedDevices falls back to all enabled devices.
            var c1 = clients.FirstOrDefault();

            string cardModel = "ACS ACR39U ICC Reader 0";
            string barCode1 = "HID\\VID_1EAB&PID_1A10\\8&2ADC0A6E&0&0000";
            string barCode2 = "HID\\VID_1EAB&PID_1A10\\6&2ADC0A6E&0&0000";
            string printer = "EPSON";

            // On Linux the IDs are replaced, and both barcode entries get the same ID.
            if (Utility.IsLinux)
            {
                cardModel = "ACS ACR39U ICC Reader 00 00";
                barCode1 = barCode2 = "NLS IOTC PRDs HID POS";
                printer = "/dev/usb/lp0";
            }

            // Every entry is created enabled, so each of the three managers finds configured
            // devices and gets initialized.
            eTDevicesConfiguration conf = new eTDevicesConfiguration()
            {
                DeviceConfigurations = new List<eTDeviceConfiguration>()
                {
                    new eTDeviceConfiguration()
                    {
                        Enabled = true,
                        Device = new eTServiceDevice()
                        {
                            DeviceID = cardModel,
                            DeviceType = eTDeviceType.CardReaderDevice
                        },
                        eTerminalClientID = c1?.eTerminalClientID
                    },
                    new eTDeviceConfiguration()
                    {
                        Enabled = true,
                        Device = new eTServiceDevice()
                        {
                            DeviceID = barCode1,
                            DeviceType = eTDeviceType.BarcodeDevice
                        },
                        eTerminalClientID = c1?.eTerminalClientID
                    },
                    new eTDeviceConfiguration()
                    {
                        Enabled = true,
                        Device = new eTServiceDevice()
                        {
                            DeviceID = barCode2,
                            DeviceType = eTDeviceType.BarcodeDevice
                        },
                        eTerminalClientID = c1?.eTerminalClientID
                    },
                    new eTDeviceConfiguration()
                    {
                        Enabled = true,
                        Device = new eTServiceDevice()
                        {
                            DeviceID = printer,
                            DeviceType = eTDeviceType.PrinterDevice
                        },
                        eTerminalClientID = c1?.eTerminalClientID
                    }
                }
            };

            // A new instance is returned on every call, so changes a caller makes to it do not
            // carry over to later calls.
            return conf;
        }
    }
}
