namespace CynoTix.ViewComponents
{
    /// <summary>
    /// Label sans padding
    /// </summary>
    public class NoPaddingLabel : Xamarin.Forms.Label
    {
        #region Constructeur

        /// <summary>
        /// Constructeur
        /// </summary>
        public NoPaddingLabel() : base()
        {
        }

        #endregion
    }
}
