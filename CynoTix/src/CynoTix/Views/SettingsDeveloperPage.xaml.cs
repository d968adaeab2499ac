/*
 * Shows the developer settings list and turns view-model signals into navigation. A tapped item's
 * text goes to the view model's Navigate, and OnPropertyChanged maps property names to popping
 * this page, pushing a debug page or a confirmed data reset.
 */
using System;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Acr.UserDialogs;

using BelriTro.Helpers;
using CynoTix.ViewModels;
using CynoTix.assets.resources;

using System.ComponentModel;

namespace CynoTix.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SettingsDeveloperPage : ContentPage
    {
        #region INITIALIZATION

        public SettingsDeveloperPage()
        {
            InitializeComponent();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Dismisses the shared loading dialog each time the page becomes visible, including
            // when returning from a pushed debug page.
            UserDialogs.Instance.HideLoading();
        }

        #endregion





        #region PAGE EVENTS

        private void LstMenu_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {

        }

        /// <summary>
        /// A null item gives the view model an empty string, not null.
        /// </summary>
        private void LstMenu_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            ((SettingsDeveloperViewModel)BindingContext).Navigate(e.Item?.ToString() ?? "");
        }

        private async void OnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Names are matched exactly and case-sensitively. A name matching no branch does
            // nothing.
            if (e.PropertyName.Equals("NavigateBack"))
            {
                await Navigation.PopAsync();
            }
            else if (e.PropertyName.Equals("NavigateDebugConfig"))
            {
                await Navigation.PushAsync(new SettingsAppDebugConfigPage());
            }
            else if (e.PropertyName.Equals("NavigateDebugBle"))
            {
                await Navigation.PushAsync(new SettingsAppDebugBlePage());
            }
            else if (e.PropertyName.Equals("NavigateDebugAppInfo"))
            {
                await Navigation.PushAsync(new SettingsAppDebugAppInfoPage());
            }
            else if (e.PropertyName.Equals("NavigateDebugWorkouts"))
            {
                await Navigation.PushAsync(new SettingsAppDebugWorkoutsPage());
            }
            else if (e.PropertyName.Equals("NavigateDebugErrorLog"))
            {
                await Navigation.PushAsync(new SettingsAppDebugErrorLogPage());
            }
            else if (e.PropertyName.Equals("NavigateDeletedata"))
            {
                // DisplayAlert returns true only when "yes" is chosen, so declining leaves the
                // measurement data untouched.
                if (await DisplayAlert(Languages.usermenu_deletedataconfirm_title, Languages.usermenu_deletedataconfirm_text, Languages.yes, Languages.no))
                {
                    ((App)Application.Current).ResetMeasureData();
                    // Runs only after ResetMeasureData returns, so the success message follows the
                    // reset call.
                    await DisplayAlert(Languages.usermenu_deletedataconfirm_result, Languages.usermenu_deletedataconfirm_success, Languages.ok);
                }
            }
        }

        #endregion
    }
}
