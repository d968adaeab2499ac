namespace BelriTro.Services.Messaging
{
    /// <summary>
    /// Type of a hub event; it travels as the integer "Type" of SignalREventArgs. The server's
    /// numbering is not in the tree, so the members are numbered in order from 0.
    /// OutcomingVideoCall is the spelling VideoCallViewModel tests; OutgoingVideoCall is the one the
    /// callers pass. They are separate members, as the callers wrote them.
    /// </summary>
    public enum SignalREventType
    {
        None,
        InstantMessage,
        NotificationMessage,
        SyncRequest,
        MeasureStart,
        MeasureRead,
        MeasureEnd,
        MeasureError,
        MeasuresLimitsUpdated,
        MeasuresSchedulesUpdated,
        WarningUpdated,
        SubjectslogConnection,
        SubjectslogDisconnection,
        IncomingVideoCall,
        OutgoingVideoCall,
        OutcomingVideoCall,
        AcceptedVideoCall,
        DroppedVideoCall
    }
}
