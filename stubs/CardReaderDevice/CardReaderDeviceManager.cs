// Stand-in for the card reader (a PC/SC health-card reader, a device that can't be had here): an input
// manager that finds no reader, so the device service registers no card reader and raises no card events.
using syriRia.eTerminalService.Devices.Common;

namespace syriRia.eTerminalService.Devices.CardReaderDevice
{
    public class CardReaderDeviceManager : BaseInputManager
    {
        public override void OnInit()
        {
        }

        public override Task<IEnumerable<IDevice>> OnGetAvailableDevicesAsync()
        {
            return Task.FromResult<IEnumerable<IDevice>>(new List<IDevice>());
        }

        public override Task<bool> OnEnableDeviceAsync(IDevice device)
        {
            return Task.FromResult(false);
        }

        public override Task<bool> OnDisableDeviceAsync(IDevice device)
        {
            return Task.FromResult(false);
        }
    }
}
