/*
 * Shows a settings menu: a tapped list item is handed as a string to the bound
 * SettingsMenuViewModel, which raises property-change notifications whose names act as navigation
 * commands. The change handler matches each name and pushes the matching settings page or pops
 * back; for logout, it first asks the user to confirm and then resets the app.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CynoTix.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SettingsMenuPage : ContentPage
    {
        public SettingsMenuPage()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Hides any loading dialog still showing whenever this page becomes visible, including on
        /// return from a pushed child page.
        /// </summary>
        protected override void OnAppearing()
        {
            base.OnAppearing();

            // STOP LOADING
            global::Acr.UserDialogs.UserDialogs.Instance.HideLoading();
        }

        private void LstMenu_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
           
        }

        /// <summary>
        /// Requires the BindingContext to be a SettingsMenuViewModel and the list items to be
        /// strings.
        /// </summary>
        private void LstMenu_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            (BindingContext as ViewModels.SettingsMenuViewModel).Navigate(e.Item as string);
        }

        /// <summary>
        /// Any property name that matches none of these cases is ignored.
        /// </summary>
        private async void OnPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName.Equals("NavigateBack"))
            {
                await Navigation.PopAsync();
            }
            else if (e.PropertyName.Equals("NavigateUsers"))
            {
                await Navigation.PushAsync(new UsersPage());
            }
            else if (e.PropertyName.Equals("NavigateApp"))
            {
                await Navigation.PushAsync(new SettingsAppPage());
            }
            else if (e.PropertyName.Equals("NavigateDevices"))
            {
                await Navigation.PushAsync(new SettingsDevicesPage());
            }
            else if (e.PropertyName.Equals("NavigateDeveloper"))
            {
                await Navigation.PushAsync(new SettingsDeveloperPage()); 
            }
            else if (e.PropertyName.Equals("NavigateLogout"))
            {
                // The app is reset only when the user confirms; cancelling leaves everything
                // unchanged.
                if (await global::Acr.UserDialogs.UserDialogs.Instance.ConfirmAsync(CynoTix.assets.resources.Languages.all_data_saved_within_the_application_will_be_removed_logout, CynoTix.assets.resources.Languages.attention))
                    await (App.Current as App).ResetApp();
            }
        }
    }
}
