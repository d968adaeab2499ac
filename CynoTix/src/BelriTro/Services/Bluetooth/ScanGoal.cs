namespace BelriTro.Services.Bluetooth
{
    /// <summary>
    /// Why BleController is scanning.
    /// </summary>
    public enum ScanGoal
    {
        None,
        NewDevices,
        ExistingDevices,
        Advertise
    }
}
