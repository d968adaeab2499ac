/*
 * Gives the XAML-compiled ContentPage a parameterless constructor that builds its markup-defined
 * content.
 */
using CynoTix.Models;
using CynoTix.Services;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CynoTix.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class UserConfigPage : ContentPage
    {
        public UserConfigPage()
        {
            // Without this call, fields for named XAML elements stay null.
            InitializeComponent();
        }
    }
}
