/*
 * Subclasses Frame without adding members; the empty constructor only runs Frame's own.
 */
using Xamarin.Forms;

namespace CynoTix.ViewComponents
{
    class FoodFrame : Frame
    {
        public FoodFrame()
        {
        }
    }
}
