/*
 * Plain holder pairing a workout type byte and icon name with its measure items and a visibility
 * flag.
 */
using System.Collections.Generic;

namespace CynoTix.Models
{
    public class AppWorkoutsMenuItem
    {
        public byte WokoutType { get; set; }
        public string WokoutIcon { get; set; }
        public List<SettingsAppMeasureItem> AppMeasureItems { get; set; }
        public bool IsVisible { get; set; }
    }
}
