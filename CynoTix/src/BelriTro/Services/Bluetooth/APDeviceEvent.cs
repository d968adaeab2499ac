/*
 * Holds one device event: its APDeviceEventType, a Weight number, the device Guid, a loose Data
 * object and any Exception.
 */
using System;

namespace BelriTro.Services.Bluetooth
{
    public class APDeviceEvent
    {
        public APDeviceEventType Type { get; set; }
        public double Weight { get; set; }
        public Guid DeviceId { get; set; }
        public Object Data { get; set; }
        public Exception Exception { get; set; }
    }
}
