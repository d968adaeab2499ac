/*
 * Creates the measures details page, whose layout is defined in XAML compiled at build time.
 */
using CynoTix.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CynoTix.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MeasuresDetailsPage : ContentPage
    {
        public MeasuresDetailsPage()
        {
            // Elements named in the XAML stay null until this call loads the layout.
            InitializeComponent();
        }
    }
}
