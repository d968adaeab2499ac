using BelriTro.Services.Bluetooth;

namespace BelriTro.Models
{
    /// <summary>
    /// Who produced a workout or a measure, cast to the byte Source columns. The values are the
    /// source flags of DevicesConstants.WORKOUT_*_FLAG, the top two bits that
    /// WorkoutsLog.SetSourceMasked keeps.
    /// </summary>
    public enum Source : byte
    {
        /// <summary>
        /// Read from the device's stored history (an idle log).
        /// </summary>
        HistoryRead = DevicesConstants.WORKOUT_IDLE_FLAG,
        Manual = DevicesConstants.WORKOUT_MANUAL_FLAG,
        Remote = DevicesConstants.WORKOUT_REMOTE_FLAG
    }

    /// <summary>
    /// The workout side of Source, with the same values.
    /// </summary>
    public enum WorkoutSource : byte
    {
        Manual = Source.Manual
    }
}
