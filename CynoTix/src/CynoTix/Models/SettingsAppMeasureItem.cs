/*
 * Settings for one measure: two interval values, short value bounds, byte alarm bounds, four range
 * values and a visibility flag.
 */
using SQLite;

namespace CynoTix.Models
{
    public class SettingsAppMeasureItem
    {
        public byte MeasureId { get; set; }
        public int DeltaT { get; set; }
        /// <summary>
        /// A distinct property from DeltaT, although the two names differ only in letter case.
        /// </summary>
        public int Deltat { get; set; }
        public short MinValue { get; set; }
        public short MaxValue { get; set; }
        public byte MinValueAlarms { get; set; }
        public byte MaxValueAlarms { get; set; }
        public short RangeValue1 { get; set; }
        public short RangeValue2 { get; set; }
        public short RangeValue3 { get; set; }
        public short RangeValue4 { get; set; }
        public bool IsVisible { get; set; }
        /// <summary>
        /// The Ignore attribute keeps this value out of any SQLite column, so it is never persisted
        /// and must be set at run time.
        /// </summary>
        [Ignore]
        public int TickFrequency { get; set; }
    }
}
