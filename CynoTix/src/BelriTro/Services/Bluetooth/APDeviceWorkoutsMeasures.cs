/*
 * Pairs a list of workout logs with a list of measure logs; both start null until set.
 */
using System.Collections.Generic;

namespace BelriTro.Services.Bluetooth
{
    public class APDeviceWorkoutsMeasures
    {
        public List<BelriTro.Models.WorkoutsLog> WorkoutsLogs { get; set; }
        public List<BelriTro.Models.MeasuresLog> MeasuresLogs { get; set; }      
    }
}
