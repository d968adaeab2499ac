/*
 * Settings menu page that turns list taps into navigation. A tapped item is passed to the bound
 * view model as text, and the property-change handler treats each listed property name as a
 * command to pop this page or push a settings sub-page.
 */
using System;
using System.ComponentModel;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using CynoTix.ViewModels;

using Acr.UserDialogs;


using BelriTro;
using Xamarin.Essentials;

namespace CynoTix.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SettingsAppPage : ContentPage
    {
        public SettingsAppPage()
        {
            InitializeComponent();
        }



        protected override void OnAppearing()
        {
            base.OnAppearing();

            // Hides any loading overlay each time the page appears, so an indicator left from
            // earlier does not stay over it.
            UserDialogs.Instance.HideLoading();
        }



        private void LstMenu_ItemSelected(System.Object sender, SelectedItemChangedEventArgs e)
        {

        }



        private void LstMenu_ItemTapped(System.Object sender, ItemTappedEventArgs e)
        {
            // The cast throws if BindingContext is not a SettingsAppViewModel.
            SettingsAppViewModel _viewModel = (SettingsAppViewModel)BindingContext;

            // A null item becomes an empty string, so Navigate never receives null.
            _viewModel.Navigate(e.Item?.ToString() ?? "");
        }



        private async void OnPropertyChanged(System.Object sender, PropertyChangedEventArgs e)
        {
            // Names not matched below are ignored and leave navigation unchanged.
            if (e.PropertyName.Equals("NavigateBack"))
            {
                await Navigation.PopAsync();
            }
            else if (e.PropertyName.Equals("NavigateDebugBle"))
            {
                await Navigation.PushAsync(new SettingsAppDebugBlePage());
            }
            else if (e.PropertyName.Equals("NavigateDebugWorkouts"))
            {
                await Navigation.PushAsync(new SettingsAppDebugWorkoutsPage());
            }
            else if (e.PropertyName.Equals("NavigateAppInfo"))
            {
                await Navigation.PushAsync(new SettingsAppInfoPage());
            }
            else if (e.PropertyName.Equals("NavigateAppContract"))
            {
                await Navigation.PushAsync(new SettingsAppContractPage());
            }
            else if (e.PropertyName.Equals("NavigateAppSettings"))
            {
                await Navigation.PushAsync(new SettingsAppSettingsPage());
            }
        }
    }
}
