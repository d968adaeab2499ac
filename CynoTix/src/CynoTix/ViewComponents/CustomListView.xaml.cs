/*
 * ListView subclass with an empty constructor, adding no behavior of its own.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CynoTix.ViewComponents
{
    internal class CustomListView : ListView
    {
        public CustomListView()
        {
        }
    }
}
