namespace IxreLio.Models
{
    /// <summary>
    /// ErrorType of a SubjectsLogResult. EMAIL_NOTVERIFIED is the name the login compares
    /// ErrorType.ToString() with. The server's numbering is not in the tree, so the members are
    /// numbered in order from 0, NO_ERROR first.
    /// </summary>
    public enum SubjectsLogResultErrorTypes
    {
        NO_ERROR,
        DNI_USED,
        EMAIL_USED,
        EMAIL_EMPTY,
        PASSWORD_EMPTY,
        NOT_FOUND,
        EXCEPTION,
        EMAIL_NOTVERIFIED
    }
}
