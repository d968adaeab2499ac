/*
 * Stores two colours for a ContentView. Each setter assigns only when the new value differs, and
 * it raises no change notification and triggers no redraw.
 */
using Xamarin.Forms;

namespace CynoTix.ViewComponents
{
    public class GradientBackground : ContentView
    {
        private Color _color1, _color2;
        public Color Color1
        {
            get
            {
                return _color1;
            }
            set
            {
                if (value != _color1)
                {
                    _color1 = value;
                }
            }
        }
        public Color Color2
        {
            get
            {
                return _color2;
            }
            set
            {
                if (value != _color2)
                {
                    _color2 = value;
                }
            }
        }
    }
}
