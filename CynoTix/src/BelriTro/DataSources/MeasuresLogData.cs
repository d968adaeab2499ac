/*
 * Holds one measurement record with up to two values, a timestamp and a workout id, and derives
 * display text, colour and icon from them. SetValue folds further readings into Value1 or Value2
 * as a running mean, counting samples in the MeanCount fields. CheckOverRangeValues sets OverRange
 * by comparing the values against lower and upper bound pairs, ignoring records not later than an
 * optional reset.
 */
using CynoTix.Models;
using BelriTro.Services;
using Newtonsoft.Json.Linq;
using System;
using Xamarin.Forms;

namespace BelriTro.DataSources
{
    public class MeasuresLogData
    {
        public byte Source { get; set; }
        public byte WorkoutsId { get; set; }

        public double? Value1 { get; set; }

        public double? Value2 { get; set; }

        public bool OverRangeValue1 { get; set; }

        public bool OverRangeValue2 { get; set; }

        public bool OverRange { get; set; }

        public int? Value1MeanCount { get; set; }

        public int? Value2MeanCount { get; set; }

        public DateTime Timestamp { get; set; }

        public string FormattedValue {
            // Value1 120 with Value2 80 gives "120-80"; a null, zero or negative Value2 gives just
            // "120", and a null Value1 gives an empty string.
            get => Value1 == null ? "" : ($"{Value1}{((Value2 ?? 0) > 0 ? "-" + Value2 : "")}");
        }

        /// <summary>
        /// rangeValues holds lower then upper bound; a value strictly outside either sets
        /// OverRange, but only with no reset or when this Timestamp is later than the reset's. A
        /// value equal to a bound is in range, and each call overwrites OverRange rather than
        /// combining with it.
        /// </summary>
        private void CheckOverRangeValue(OverRangeReset overRangeReset, double[] rangeValues, double value)
        {
            OverRange = (value < rangeValues[0] &&
                         (overRangeReset == null || Timestamp > overRangeReset.Timestamp)) ||
                        (value > rangeValues[1] &&
                         (overRangeReset == null || Timestamp > overRangeReset.Timestamp));
        }

        /// <summary>
        /// Value1 is checked before Value2, so when both are checked OverRange reflects Value2. A
        /// null range or a zero bound returns at once, so an invalid rangeValues1 also leaves
        /// Value2 unchecked and OverRange unchanged.
        /// </summary>
        public void CheckOverRangeValues(OverRangeReset overRangeReset, double[] rangeValues1, double[] rangeValues2 = null)
        {
            if (Value1.HasValue)
            {
                if (rangeValues1 == null || rangeValues1[0] == 0 || rangeValues1[1] == 0)
                    return;
                CheckOverRangeValue(overRangeReset, rangeValues1, (double)Value1);
            }

            if (Value2.HasValue)
            {
                if (rangeValues2 == null || rangeValues2[0] == 0 || rangeValues2[1] == 0)
                    return;
                CheckOverRangeValue(overRangeReset, rangeValues2, (double)Value2);
            }
        }

        /// <summary>
        /// Color of the record, based on workout
        /// </summary>
        public Color SourceColor
        {
            get
            {
                // Ids 10, 11 and 14 share one colour and 13, 15 and 16 another; any other id is
                // light gray.
                switch (WorkoutsId)
                {
                    case 11:
                        return Color.FromHex("#2980b9");

                    case 16:
                        return Color.FromHex("#27ae60");

                    case 10:
                        return Color.FromHex("#2980b9");

                    case 13:
                        return Color.FromHex("#27ae60");

                    case 14:
                        return Color.FromHex("#2980b9");

                    case 15:
                        return Color.FromHex("#27ae60");

                    default:
                        return Color.LightGray;
                }
            }
        }

        /// <summary>
        /// Icon of the record, based on workout
        /// </summary>
        public string SourceIcon
        {
            get
            {
                // Ids share glyphs in pairs: 11 and 16, 10 and 13, 14 and 15; any other id gets a
                // default glyph.
                switch (WorkoutsId)
                {
                    case 16:
                        return "\uF007";

                    case 11:
                        return "\uF007";

                    case 10:
                        return "\uF108";

                    case 13:
                        return "\uF108";

                    case 14:
                        return "\uF481";

                    case 15:
                        return "\uF481";

                    default:
                        return "\uF63E";
                }
            }
        }

        /// <summary>
        /// Running mean: with Value1 at 10 and no count, SetValue(12) gives 11 and count 2, then
        /// SetValue(14) gives (11*2+14)/3 = 12 and count 3. A null value simply takes the first
        /// reading without starting a count.
        /// </summary>
        internal void SetValue(double value, bool isValue1 = true)
        {
            if (isValue1)
            {
                if (Value1 == null)
                {
                    Value1 = value;
                }
                else if (Value1MeanCount != null)
                {
                    Value1 = ((Value1 * Value1MeanCount) + value) / (Value1MeanCount + 1);
                    Value1MeanCount = Value1MeanCount + 1;
                }
                else
                {
                    Value1 = (value + Value1) / 2;
                    Value1MeanCount = 2;
                }
            }
            else
            {
                if (Value2 == null)
                {
                    Value2 = value;
                }
                else if (Value2MeanCount != null)
                {
                    Value2 = ((Value2 * Value2MeanCount) + value) / (Value2MeanCount + 1);
                    Value2MeanCount = Value2MeanCount + 1;
                }
                else
                {
                    Value2 = (value + Value2) / 2;
                    Value2MeanCount = 2;
                }
            }
        }
    }
}
