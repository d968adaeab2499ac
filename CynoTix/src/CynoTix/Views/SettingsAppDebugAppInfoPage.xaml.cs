/*
 * Debug app-info page code-behind that notifies its view model on appearing, hides the loading
 * dialog, and pops itself when "NavigateBack" is signalled.
 */
using CynoTix.Views;
using CynoTix.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Acr.UserDialogs;
using System.ComponentModel;
using System;

namespace CynoTix.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class SettingsAppDebugAppInfoPage : ContentPage
	{
        public SettingsAppDebugAppInfoPage() : base()
        {
            InitializeComponent();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            ((SettingsAppDebugAppInfoViewModel)BindingContext).OnAppearing();
            UserDialogs.Instance.HideLoading();
        }

        private async void OnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Matching is on the exact string, so other property names are ignored.
            if (e.PropertyName == "NavigateBack")
                await Navigation.PopAsync();
        }
    }
}
