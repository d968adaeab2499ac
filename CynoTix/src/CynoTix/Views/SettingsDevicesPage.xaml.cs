/*
 * Hosts the device settings screen: when shown, it forwards the appearing event to its view model
 * and hides the loading indicator, then turns the view model's property-change names into
 * navigation, going back or opening a device search page.
 */
using CynoTix.Models;
using CynoTix.ViewModels;
using System;
using System.ComponentModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CynoTix.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SettingsDevicesPage : ContentPage
    {
        public SettingsDevicesPage()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Assumes BindingContext is a SettingsDevicesViewModel; any other context makes the cast
        /// throw InvalidCastException.
        /// </summary>
        protected override void OnAppearing()
        {
            ((SettingsDevicesViewModel)this.BindingContext).OnAppearing();

            // Dismisses the loading indicator the home page shows while opening this page.
            Acr.UserDialogs.UserDialogs.Instance.HideLoading();
        }

        private async void OnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Property names act here as navigation signals; any other name is ignored.
            switch (e.PropertyName)
            {
                case "NavigateBack":
                    await Navigation.PopAsync();
                    break;
                case "NavigateNewdevice":
                    await Navigation.PushAsync(new DevicesSearchPage("config"));
                    break;
            }
        }

        private void DevicesList_ItemTapped(object sender, ItemTappedEventArgs e)
        {
        }
    }
}
