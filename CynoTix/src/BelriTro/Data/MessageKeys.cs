namespace BelriTro.Data
{
    /// <summary>
    /// MessagingCenter message names.
    /// </summary>
    public static class MessageKeys
    {
        public const string ConnectionSynced = "ConnectionSynced";
    }
}
