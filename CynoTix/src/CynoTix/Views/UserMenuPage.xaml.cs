/*
 * Code-behind for a user menu screen: it keeps the subject log given at construction, hands it to
 * the view model each time the page appears, and forwards tapped menu items to the view model as
 * strings. The view model signals navigation by raising property-change notifications, which
 * OnPropertyChanged matches by name to pop this page or push a settings page that carries the same
 * subject log. The binding context must be a UserMenuViewModel before the page appears or an item
 * is tapped, since both handlers cast it.
 */
using System;
using System.ComponentModel;
using Acr.UserDialogs;
using CynoTix.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using IxreLio.Models;

namespace CynoTix.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class UserMenuPage : ContentPage
    {
        /// <summary>
        /// May be null when the constructor's default is used; it is passed unchanged to every page
        /// pushed from here.
        /// </summary>
        private Subjectslog _subjectslog;

        public UserMenuPage(Subjectslog subjectslog = null)
        {
            _subjectslog = subjectslog;

            InitializeComponent();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            var viewModel = (UserMenuViewModel)this.BindingContext;
            // Runs on every appearance, including a return from a pushed page, so the view model
            // can refresh.
            viewModel.OnAppearing(_subjectslog);
        }

        private void LstMenu_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
        }

        private void LstMenu_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            var viewModel = (UserMenuViewModel)this.BindingContext;
            // An item that is not a string reaches Navigate as null, because of the "as" cast.
            viewModel.Navigate(e.Item as string);
        }

        private async void OnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Names must match exactly; any other property name falls through every branch and
            // does nothing.
            if (e.PropertyName.Equals(nameof(UserMenuViewModel.NavigateBack)))
            {
                await this.Navigation.PopAsync();
            }
            else if (e.PropertyName.Equals(nameof(UserMenuViewModel.NavigateConfig)))
            {
                await this.Navigation.PushAsync(new UserConfigPage(_subjectslog, UserConfigContext.Config));
            }
            else if (e.PropertyName.Equals(nameof(UserMenuViewModel.NavigateBio)))
            {
                await this.Navigation.PushAsync(new UserBioPage(_subjectslog));
            }
            else if (e.PropertyName.Equals(nameof(UserMenuViewModel.NavigateBpcalibration)))
            {
                await this.Navigation.PushAsync(new UserBodyPressureCalibrationPage(_subjectslog));
            }
            else if (e.PropertyName.Equals(nameof(UserMenuViewModel.NavigatePrivacy)))
            {
                await this.Navigation.PushAsync(new UserPrivacyPage(_subjectslog, "config"));
            }
            else if (e.PropertyName.Equals(nameof(UserMenuViewModel.NavigateWorkouts)))
            {
                await this.Navigation.PushAsync(new SettingsAppWorkoutsPage(_subjectslog));
            }
            else if (e.PropertyName.Equals(nameof(UserMenuViewModel.NavigateWarnings)))
            {
                await this.Navigation.PushAsync(new WarningsPage(_subjectslog));
            }
            else if(e.PropertyName.Equals(nameof(UserMenuViewModel.NavigateProgrammedmeasures)))
            {
                // The page opens only for a volatile subject log or when the BLE device map holds
                // at least one entry; otherwise the alert below is shown.
                if (_subjectslog.IsVolatile || Globals.Ble.DevicesLogMap.Count > 0)
                {
                    await this.Navigation.PushAsync(new SettingsAppProgrammedMeasuresPage(_subjectslog));
                }
                else
                {
                    await UserDialogs.Instance.AlertAsync(assets.resources.Languages.no_associated_device_to_access_this_section_first_associate_a_device, assets.resources.Languages.attention);
                }
            }
        }
    }
}
