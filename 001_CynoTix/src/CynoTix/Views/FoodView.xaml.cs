using System.ComponentModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CynoTix.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class FoodView : ContentView
    {
		public FoodView()
		{
			// Builds the compiled XAML layout; named elements are null until this runs.
			InitializeComponent();
		}

        private void OnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Raises this view's own PropertyChanged under the same property name, so its bindings
            // refresh.
            OnPropertyChanged(e.PropertyName);
        }
    }
}
