/*
 * A Xamarin.Forms page whose whole layout comes from compiled XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CynoTix.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SettingsUserPage : ContentPage
    {
        public SettingsUserPage()
        {
            // Builds the XAML layout; named elements stay null until then.
            InitializeComponent();
        }
    }
}
