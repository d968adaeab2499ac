/*
 * Plain mutable data holder grouping an hour count with a glyph string, Xamarin.Forms color and
 * size.
 */
using Xamarin.Forms;

namespace CynoTix.Views
{
    public class AnnotationIcon
    {
        public int Hours { get; set; }
        public string Glyph { get; set; }
        public Color Color { get; set; }
        public int Size { get; set; }
    }
}
