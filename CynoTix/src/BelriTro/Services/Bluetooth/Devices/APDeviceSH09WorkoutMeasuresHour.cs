/*
 * Two plain data holders: measure fields for one hour of a workout log, and a sync serial with its
 * start time.
 */
using System;

namespace BelriTro.Services.Bluetooth.Devices
{
    class APDeviceSH09WorkoutMeasuresHour
    {
        public Guid WorkoutsLogId;
        public byte MeasureCommand;

        public byte SerialNumber;
        public byte Hour;

    }

    class SyncSerial
    {
        public byte Serial { get; set; }
        public DateTime StartTime { get; set; }

    }
}
