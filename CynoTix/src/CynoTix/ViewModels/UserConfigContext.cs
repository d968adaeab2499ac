namespace CynoTix.ViewModels
{
    /// <summary>
    /// Where a user page is opened from: the first-start wizard, the settings, or for a linked
    /// user.
    /// </summary>
    public enum UserConfigContext
    {
        Wizard,
        Config,
        Linked
    }
}
