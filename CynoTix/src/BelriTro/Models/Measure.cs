using BelriTro.Services.Bluetooth;

namespace BelriTro.Models
{
    /// <summary>
    /// Measure ids, always used as (byte)Measure.X; the values are the record ids of
    /// DevicesConstants.STREAMING_IDRECORD_*. Two spellings of the same measure share one value.
    /// </summary>
    public enum Measure : byte
    {
        /// <summary>
        /// No record uses id 0 (the streaming ids start at 1), so rows with it are never produced.
        /// </summary>
        DontShow = 0,
        ActivitySteps = DevicesConstants.STREAMING_IDRECORD_STEPS,
        Calories = DevicesConstants.STREAMING_IDRECORD_CALORIES,
        HeartRate = DevicesConstants.STREAMING_IDRECORD_HEARTRATE,
        HR = HeartRate,
        BloodPressure = DevicesConstants.STREAMING_IDRECORD_BODYPRESSURE,
        BP = BloodPressure,
        BatteryLevel = DevicesConstants.STREAMING_IDRECORD_BATTERY,
        Systolic = DevicesConstants.STREAMING_IDRECORD_SYSTOLICPRESSURE,
        Diastolic = DevicesConstants.STREAMING_IDRECORD_DIASTOLICPRESSURE,
        Temperature = DevicesConstants.STREAMING_IDRECORD_TEMPERATURE,
        Temp = Temperature,
        SaturationO2 = DevicesConstants.STREAMING_IDRECORD_SATURATION,
        Saturation = SaturationO2,
        Hydration = DevicesConstants.STREAMING_IDRECORD_HYDRATION,
        ActivityStageSleep = DevicesConstants.STREAMING_IDRECORD_SLEEPQUALITY,
        Alarm20 = DevicesConstants.STREAMING_IDRECORD_SOS
    }
}
