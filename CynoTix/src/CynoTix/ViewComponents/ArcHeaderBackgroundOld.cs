/*
 * A ContentView holding only plain auto-properties for two header colors, text, super text and an
 * icon flag; its constructor builds no content.
 */
using Xamarin.Forms;

namespace CynoTix.ViewComponents
{
    public class ArcHeaderBackgroundOld : ContentView
    {
        #region Propiedades
        public Color HeaderColor1 { get; set; }
        public Color HeaderColor2 { get; set; }
        public string Text { get; set; }
        public string SuperText { get; set; }
        public bool HasIcon { get; set; }



        #endregion


        public ArcHeaderBackgroundOld()
        {
        }




    }
}
