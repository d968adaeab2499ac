/*
 * Re-raises another object's property change as this view's own notification for that property.
 */
using System.ComponentModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CynoTix.Views
{
	public partial class FoodView : ContentView
    {
        private void OnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Calls the inherited string overload, not this method.
            OnPropertyChanged(e.PropertyName);
        }
    }
}
