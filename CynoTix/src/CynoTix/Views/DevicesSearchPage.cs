/*
 * Forwards page lifecycle events and device-list taps to the DevicesSearchViewModel held in
 * BindingContext, and navigates when that view model reports certain property names. Every handler
 * casts BindingContext directly, so the page expects a DevicesSearchViewModel to be in place after
 * InitializeComponent.
 */
using CynoTix.ViewModels;
using BelriTro.Models;
using System.ComponentModel;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.Xaml;
using Xamarin.Forms.Xaml.Diagnostics;

namespace CynoTix.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DevicesSearchPage : ContentPage
    {
        /// <summary>
        /// InitializeComponent must run before Context is assigned, so that BindingContext is
        /// already populated.
        /// </summary>
        public DevicesSearchPage(string context = "config")
        {
            InitializeComponent();
            ((DevicesSearchViewModel)BindingContext).Context = context;
        }

        protected override void OnAppearing()
        {
            ((DevicesSearchViewModel)BindingContext).OnAppearing();
        }

        protected override void OnDisappearing()
        {
            ((DevicesSearchViewModel)BindingContext).OnDisappearing();
        }


        /// <summary>
        /// Clearing the selection lets the same device be tapped again and still raise ItemTapped.
        /// </summary>
        private void LstBleDevices_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            ((ListView)sender).SelectedItem = null;
        }


        private void LstBleDevices_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            ((DevicesSearchViewModel)BindingContext).DeviceSelected((DevicesLog)e.Item);
        }

        /// <summary>
        /// Property names act as navigation signals; names other than NavigateNext and NavigateBack
        /// are ignored.
        /// </summary>
        private void OnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case "NavigateNext":
                    // Posted to the main thread so the root page is swapped on the UI thread,
                    // whatever thread raised the change.
                    Device.BeginInvokeOnMainThread(() => 
                    {
                        // Replacing MainPage discards the current navigation stack instead of
                        // pushing onto it.
                        Application.Current.MainPage = new NavigationPage(new MainPage("devices"));
                    });
                    break;
                case "NavigateBack":
                    Navigation.PopAsync();
                    break;
                default:
                    break;
            }
        }
    }
}
