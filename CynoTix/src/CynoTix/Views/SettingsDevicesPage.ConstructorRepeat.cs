/*
 * A settings page whose constructor builds its layout from build-time-compiled XAML.
 */
using CynoTix.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CynoTix.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SettingsDevicesPage : ContentPage
    {
        public SettingsDevicesPage()
        {
            // Creates the XAML-declared controls, so they exist only after this call.
            InitializeComponent();
        }
    }
}
