/*
 * Picks the driver class for a connected BLE device, first by the service ids it reports and then
 * by its exact name, and returns null when neither matches.
 */
using System;
using System.Dynamic;
using System.Threading.Tasks;
using Plugin.BLE.Abstractions.Contracts;

namespace BelriTro.Services.Bluetooth.Devices
{
    public class APDeviceFactory
    {
        public static async Task<IAPDevice> CreateAPDevice(IDevice device)
        {
            // Only connected devices are matched; any other state throws with a localized message
            // instead of returning null.
            if(device.State != Plugin.BLE.Abstractions.DeviceState.Connected)
            {
                throw new Exception(CynoTix.assets.resources.Languages.unable_to_connect_to_the_device);
            }

            Guid serviceFOld = new Guid("0bea0001-86ab-a17a-7527-3b9a45d13423");
            Guid serviceFNew = new Guid("0bea0010-86ab-a17a-7527-3b9a45d13423");

            var services = await device.GetServicesAsync();

            // Services are checked in the order the device reports them, and the first one that
            // matches either id decides the driver. The name is consulted only when no service
            // matches, so a known service id wins over the name.
            foreach (var service in services)
            {
                Console.WriteLine(service.Name + " " + service.Id.ToString());
                if (service.Id == serviceFOld)
                {
                    return new APDeviceFOld() { Device = device };
                }
                else if (service.Id == serviceFNew)
                {
                    return new APDeviceFNew() { Device = device };
                }

            }

            // Names must match exactly and with case; a device without a name is unknown.
            if (device.Name == null)
            {
                return null;
            }

            // All seven of these names map to the same APDeviceS7 driver.
            if (            
                 device.Name.Equals("R7")
              || device.Name.Equals("S1")
              || device.Name.Equals("S7")
              || device.Name.Equals("C2")
              || device.Name.Equals("S3")
              || device.Name.Equals("I7")
              || device.Name.Equals("SH09"))
            {
                return new APDeviceS7() { Device = device };
            }

            if (device.Name.Equals("Galaxy Tab A"))
            {
                return new APDeviceTest() { Device = device };
            }
            // Unrecognized devices give null, which callers must handle.
            return null;
        }
    }
}
