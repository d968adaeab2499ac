/*
 * Drives the proximities page: its appearance is forwarded to the view model, a NavigateBack
 * property notification pops the page, and a ProximityLocationCommand notification flashes a
 * loading dialog.
 */
using CynoTix.ViewModels;
using System;
using System.ComponentModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CynoTix.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ProximitiesPage : ContentPage
    {
        public ProximitiesPage()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The cast requires BindingContext to be a ProximitiesViewModel; any other type throws an
        /// exception when the page appears.
        /// </summary>
        protected override void OnAppearing()
        {
            ((ProximitiesViewModel)BindingContext).OnAppearing();

            // Dismisses the loading indicator the home page shows while opening this page.
            Acr.UserDialogs.UserDialogs.Instance.HideLoading();
        }

        private async void OnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName.Equals("NavigateBack"))
            {
                // Removes this page from the navigation stack, returning to the previous page.
                await Navigation.PopAsync();
            }
            else if (e.PropertyName.Equals("ProximityLocationCommand"))
            {
                Acr.UserDialogs.UserDialogs.Instance.ShowLoading("Recupero dati...");

                Acr.UserDialogs.UserDialogs.Instance.HideLoading();
            }
        }
    }
}
