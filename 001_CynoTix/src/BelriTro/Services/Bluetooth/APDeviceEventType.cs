namespace BelriTro.Services.Bluetooth
{
    /// <summary>
    /// Events a device driver raises. The calibration results are raised as CalibrationBP* (S7)
    /// and CalibrationSuccessfull/CalibrationFailed (F) but awaited as CalibEnd/CalibError by the
    /// calibration view-model; the names are kept as the callers write them.
    /// </summary>
    public enum APDeviceEventType
    {
        SyncStart,
        SyncProgress,
        SyncEnd,
        SyncError,
        MeasureEnd,
        MeasureError,
        MacResult,
        CalibrationBPSuccess,
        CalibrationBPError,
        CalibrationSuccessfull,
        CalibrationFailed,
        CalibEnd,
        CalibError
    }
}
