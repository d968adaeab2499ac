/*
 * Gives the FoodView content view a parameterless constructor that builds the element tree
 * declared in its compiled XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using CynoTix.APIService;
using CynoTix.APIService.Controlers;
using CynoTix.APIService.Models;
using CynoTix.Models;
using CynoTix.Views.Templates;
using CynoTix.Controls;

namespace CynoTix.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class FoodView : ContentView
    {
		public FoodView ()
		{
			// Loads the XAML-declared layout; named elements stay null until this call has run.
			InitializeComponent ();
		}
    }
}
