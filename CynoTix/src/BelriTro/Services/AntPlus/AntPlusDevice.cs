/*
 * Plain payload types for ANT+ events: a device with a number and display name, a connection event
 * and a scan event whose Type carries one of their byte constants, and a measure reading with a
 * timestamp, a float value and a trust level.
 */
using System;

namespace BelriTro.Services.AntPlus
{
    public class AntPlusDevice
    {
        public int Number { get; set; }
        public string DisplayName { get; set; }
    }

    public class AntPlusDeviceEvent
    {
        public const byte DISCOVERED = 1;
        public const byte CONNECTED = 2;
        public const byte DISCONNECTED = 3;
        public AntPlusDevice Device { get; set; }
        public byte Type { get; set; }
    }

    public class AntPlusMeasureEvent
    {
        public AntPlusDevice Device { get; set; }
        public DateTime Timestamp { get; set; }
        public float Value { get; set; }
        public byte TrustLevel { get; set; }
    }

    public class AntPlusScanEvent
    {
        public const byte STARTED = 1;
        public const byte ENDED = 2;
        public const byte ERROR = 3;
        public byte Type { get; set; }
    }
}
