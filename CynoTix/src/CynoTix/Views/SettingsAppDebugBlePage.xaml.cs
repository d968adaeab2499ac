/*
 * Code-behind for a BLE debug settings page that hands its appearing and disappearing events to
 * its SettingsAppDebugBleViewModel binding context, and replaces the app's merged resource
 * dictionaries when a button is clicked.
 */
using System;
using CynoTix.Resources.Themes;
using CynoTix.ViewModels;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;

namespace CynoTix.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]

    public partial class SettingsAppDebugBlePage : ContentPage
    {

        public SettingsAppDebugBlePage()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The BindingContext must already be a SettingsAppDebugBleViewModel, or the cast or call
        /// fails.
        /// </summary>
        protected override void OnAppearing()
        {
            ((SettingsAppDebugBleViewModel)this.BindingContext).OnAppearing();
        }
        protected override void OnDisappearing()
        {
            ((SettingsAppDebugBleViewModel)this.BindingContext).OnDisappearing();
        }

        private void Button_Clicked(object sender, EventArgs e)
        {
            var mm = Application.Current.Resources.MergedDictionaries;
            if (mm != null)
            {
                // Clearing first removes any previously merged dictionaries, so only Dark and Base
                // remain.
                mm.Clear();

                mm.Add(new Dark());
                mm.Add(new Base());
            }
        }

        void OnPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {

            if (e.PropertyName.Equals("BleLogData"))
            {
            }

        }
    }
}
