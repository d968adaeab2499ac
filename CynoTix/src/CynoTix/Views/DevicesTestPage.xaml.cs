/*
 * Code-behind that forwards page appearance to its DevicesTestViewModel and turns NavigateBack or
 * NavigateNewdevice change notifications into popping this page or pushing a device search page.
 */
using CynoTix.ViewModels;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CynoTix.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DevicesTestPage : ContentPage
    {
        public DevicesTestPage()
        {
            InitializeComponent();

        }
        /// <summary>
        /// If the binding context is not a DevicesTestViewModel, the as cast gives null and this
        /// throws.
        /// </summary>
        protected override void OnAppearing()
        {
            (BindingContext as DevicesTestViewModel).OnAppearing();
        }
        /// <summary>
        /// Property names act as navigation signals, and any other name is ignored.
        /// </summary>
        private async void OnPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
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

    }
}
