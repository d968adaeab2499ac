/*
 * Forwards the page's appearing event to its bound view model and pops the page off the navigation
 * stack when a "NavigateBack" property change arrives.
 */
using CynoTix.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CynoTix.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SettingsAppInfoPage : ContentPage
    {
        public SettingsAppInfoPage()
        {
            InitializeComponent();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            ((SettingsAppInfoViewModel)BindingContext).OnAppearing();
        }

        async void OnPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // All other property names are ignored.
            if (e.PropertyName.Equals("NavigateBack"))
            {
                await Navigation.PopAsync();
            }
        }
    }
}
