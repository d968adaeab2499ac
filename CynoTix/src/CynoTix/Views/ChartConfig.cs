/*
 * Three optional integer settings, each possibly null, held as plain public fields.
 */
using System;

namespace CynoTix.Views
{
    public class ChartConfig
    {
        public Nullable<int> MinValue;
        public Nullable<int> MaxValue;
        public Nullable<int> MarginValue;
    }
}
