namespace BelriTro.Services.Bluetooth
{
    /// <summary>
    /// Events a device driver raises. The calibration results are CalibrationBP* (S7) and
    /// CalibrationSuccessfull/CalibrationFailed (F).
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
        CalibrationFailed
    }
}
