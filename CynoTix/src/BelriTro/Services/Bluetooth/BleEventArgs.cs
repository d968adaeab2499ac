/*
 * Event arguments that bundle a weight value, an event type, a device log and a measure log, each
 * set independently.
 */
using BelriTro.Models;
using System;

namespace BelriTro.Services.Bluetooth
{
    public class BleEventArgs : EventArgs
    {
        public double Weight { get; set; }
        public BleEventType Type;
        public DevicesLog Device;
        public MeasuresLog Measure;
    }
}
