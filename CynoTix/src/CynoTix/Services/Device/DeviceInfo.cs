/*
 * Gives the main display width in device-independent units, for example 1080 pixels at density 3
 * give 360.
 */
using Xamarin.Essentials;

namespace CynoTix.Services.Device
{
    public class DeviceInfo
    {
        public DeviceInfo()
        {
        }

        public static double GetDeviceWidth()
        {
            DisplayInfo displayInfo = DeviceDisplay.MainDisplayInfo;

            return displayInfo.Width / displayInfo.Density;
        }
    }
}
