/*
 * A settings page that passes each appearance on to its SettingsAppContractViewModel and pops
 * itself off the navigation stack when a "NavigateBack" property change reaches its handler.
 */
using System.ComponentModel;
using CynoTix.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CynoTix.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SettingsAppContractPage : ContentPage
    {
        public SettingsAppContractPage()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The cast requires BindingContext to be a SettingsAppContractViewModel by the time the
        /// page appears.
        /// </summary>
        protected override void OnAppearing()
        {
            base.OnAppearing();
            ((SettingsAppContractViewModel)BindingContext).OnAppearing();
        }

        private async void OnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Other property names are ignored.
            if (e.PropertyName.Equals("NavigateBack")) await Navigation.PopAsync();
        }
    }
}
