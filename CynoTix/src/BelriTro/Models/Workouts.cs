using BelriTro.Services.Bluetooth;
using CynoTix.assets.resources;
using System.Collections.Generic;

namespace BelriTro.Models
{
    /// <summary>
    /// A workout a user can start from the launcher. The ids are DevicesConstants.WORKOUT_TYPE_*,
    /// the names the settingsapp_text_{id} resources and the icons the Font Awesome glyphs of the
    /// workout settings menu.
    /// </summary>
    public class Workouts
    {
        public static Dictionary<byte, Workouts> WorkoutsActivities = new Dictionary<byte, Workouts>
        {
            { DevicesConstants.WORKOUT_TYPE_BASAL, new Workouts { Id = DevicesConstants.WORKOUT_TYPE_BASAL, Icon = "\uf4cc" } },
            { DevicesConstants.WORKOUT_TYPE_WALK, new Workouts { Id = DevicesConstants.WORKOUT_TYPE_WALK, Icon = "\uf554" } },
            { DevicesConstants.WORKOUT_TYPE_RUNNING, new Workouts { Id = DevicesConstants.WORKOUT_TYPE_RUNNING, Icon = "\uf70c" } },
            { DevicesConstants.WORKOUT_TYPE_BICYCLE, new Workouts { Id = DevicesConstants.WORKOUT_TYPE_BICYCLE, Icon = "\uf84a" } },
            { DevicesConstants.WORKOUT_TYPE_SWIMMING, new Workouts { Id = DevicesConstants.WORKOUT_TYPE_SWIMMING, Icon = "\uf5c4" } },
            { DevicesConstants.WORKOUT_TYPE_GYM, new Workouts { Id = DevicesConstants.WORKOUT_TYPE_GYM, Icon = "\uf44b" } }
        };

        public byte Id { get; set; }
        public string Icon { get; set; }

        /// <summary>
        /// Read in the current language each time.
        /// </summary>
        public string Name1 => Languages.ResourceManager.GetString("settingsapp_text_" + Id);
    }
}
