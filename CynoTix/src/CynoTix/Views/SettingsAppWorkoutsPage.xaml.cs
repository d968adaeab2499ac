/*
 * A settings page that lists app workouts for one Subjectslog passed in at construction and stored
 * on its SettingsAppWorkoutsViewModel binding context. Tapping a row records the item and asks the
 * view model to navigate. A property-changed handler turns navigation-named property names into
 * going back or pushing a SettingsAppWorkoutPage.
 */
using System;
using System.ComponentModel;
using CynoTix.Models;
using CynoTix.ViewModels;
using IxreLio.Models;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CynoTix.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SettingsAppWorkoutsPage : ContentPage
    {
        public SettingsAppWorkoutsPage(Subjectslog subjectslog)
        {
            InitializeComponent();
            (BindingContext as SettingsAppWorkoutsViewModel).Subjectslog = subjectslog;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            (BindingContext as SettingsAppWorkoutsViewModel).SelectedWorkoutItem = null;
        }

        void LstMenu_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            var viewModel = (BindingContext as SettingsAppWorkoutsViewModel);
            // The item is stored before Navigate runs, so a handler that reads SelectedWorkoutItem
            // sees this tap.
            viewModel.SelectedWorkoutItem = e.Item as AppWorkoutsMenuItem;
            viewModel.Navigate("SelectedWorkout");
        }

        void LstMenu_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            var listView = (ListView)sender;
            // Resetting the selection keeps rows from staying highlighted.
            listView.SelectedItem = null;
        }

        async void OnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName.Equals("NavigateBack"))
            {
                await Navigation.PopAsync();
            }
            else if (e.PropertyName.IndexOf("NavigateWorkout") == 0)
            {
                // Index 15 follows the 15-character prefix and is skipped, so "NavigateWorkout_3"
                // parses "3" into 3.
                var wokoutType = byte.Parse(e.PropertyName.Substring(16));
                var subjectSelected = (BindingContext as SettingsAppWorkoutsViewModel).Subjectslog;
                await Navigation.PushAsync(new SettingsAppWorkoutPage(wokoutType, subjectSelected));
            }
            else if (e.PropertyName.Equals("NavigateSelectedWorkout"))
            {
                var subjectSelected = (BindingContext as SettingsAppWorkoutsViewModel).Subjectslog;
                var dataPage = new SettingsAppWorkoutPage((BindingContext as SettingsAppWorkoutsViewModel).SelectedWorkoutItem.WokoutType, subjectSelected);
                await Navigation.PushAsync(dataPage);
            }
        }
    }
}
