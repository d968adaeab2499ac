/*
 * Constructs the measures details page and loads its XAML-declared layout.
 */
using CynoTix.Models;
using CynoTix.Resources;
using CynoTix.ViewComponents;
using Syncfusion.SfChart.XForms;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;


namespace CynoTix.Views {
    public partial class MeasuresDetailsPage : ContentPage
    {
        public MeasuresDetailsPage()
        {
            // Loads the XAML markup; named page elements stay null until this runs.
            InitializeComponent();
        }
    }
}
