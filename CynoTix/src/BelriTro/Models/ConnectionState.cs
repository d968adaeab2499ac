namespace BelriTro.Models
{
    /// <summary>
    /// Connection state of a paired device, as DevicesLog.GetConnectionState reports it.
    /// </summary>
    public enum ConnectionState
    {
        ConnectionNone,
        ConnectionActive,
        ConnectionReady,
        ConnectionStop
    }
}
