/*
 * Runs the bound view model's appearing logic and then dismisses the shared loading dialog; a
 * "NavigateBack" property change pops this page.
 */
using CynoTix.ViewModels;
using System.ComponentModel;
using Acr.UserDialogs;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CynoTix.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SettingsAppDebugConfigPage : ContentPage
    {
        public SettingsAppDebugConfigPage()
        {
            InitializeComponent();
        }
        protected override void OnAppearing()
        {
            base.OnAppearing();
            var viewModel = BindingContext as SettingsAppDebugConfigViewModel;
            viewModel.OnAppearing();
            UserDialogs.Instance.HideLoading();
        }

        async void OnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Every other property name is ignored, so only this exact string causes navigation.
            if (e.PropertyName == "NavigateBack")
                await Navigation.PopAsync();
        }
    }
}
