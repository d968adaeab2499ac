namespace BelriTro.Services.Messaging
{
    /// <summary>
    /// Kind of party in a video call, sent to the hub by StartVideoCall and returned in
    /// VideoCallInfo. The server's numbering is not in the tree, so the members are numbered in
    /// order from 0.
    /// </summary>
    public enum VideoCallDestType
    {
        User,
        Doctor,
        Support
    }
}
