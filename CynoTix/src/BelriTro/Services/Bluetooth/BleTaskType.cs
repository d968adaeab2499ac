namespace BelriTro.Services.Bluetooth
{
    /// <summary>
    /// Type of a queued BleTask. BleController's task queue is never filled, so no task type is
    /// used anywhere and none is declared.
    /// </summary>
    public enum BleTaskType
    {
    }
}
