/*
 * A settable hook that turns a platform-native device object into a string id.
 */
using System;

namespace CynoTix.Services.Bluetooth
{
    public static class NativeDeviceIdHelper
    {
        public static Func<object, string> GetIdFromNativeDevice { get; set; }
    }
}
