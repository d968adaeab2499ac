/*
 * Code-behind for an app-settings page that hands its work to the view model held in
 * BindingContext: page appearance and picker selection changes are forwarded to it, and the page
 * pops itself off the navigation stack when it gets a change notification named NavigateBack.
 */
#pragma warning disable RECS0108 // Warns about static fields in generic types
#pragma warning disable CA1304 // Specify CultureInfo
#pragma warning disable CA1307 // Specify StringComparison
#pragma warning disable CA1707 // Remove the underscores from member name
#pragma warning disable CA1031 // Do not catch general exception types
namespace CynoTix.Views {
    using System;
    using System.Linq;
    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;
    
    
    [global::Xamarin.Forms.Xaml.XamlCompilationAttribute(global::Xamarin.Forms.Xaml.XamlCompilationOptions.Compile)]
    public partial class SettingsAppSettingsPage : global::Xamarin.Forms.ContentPage {
        public SettingsAppSettingsPage() {
            this.InitializeComponent();
        }
        
        /// <summary>
        /// The cast expects BindingContext to already be a SettingsAppSettingsViewModel when the
        /// page appears.
        /// </summary>
        protected override void OnAppearing() {
            base.OnAppearing();
            ((ViewModels.SettingsAppSettingsViewModel)(this.BindingContext)).OnAppearing();
        }
        
        private async void OnPropertyChanged(object sender, global::System.ComponentModel.PropertyChangedEventArgs e) {
            // This is an ordinal, case-sensitive match, and every other property name is ignored.
            if (e.PropertyName.Equals("NavigateBack")) {
                await this.Navigation.PopAsync();
            }
        }
        
        /// <summary>
        /// The original sender and event arguments are passed through unchanged.
        /// </summary>
        private void Picker_SelectedIndexChanged(object sender, global::System.EventArgs e) {
            ((ViewModels.SettingsAppSettingsViewModel)(this.BindingContext)).Picker_SelectedIndexChanged(sender, e);
        }
    }
}
#pragma warning restore CA1031
#pragma warning restore CA1707
#pragma warning restore CA1307
#pragma warning restore CA1304
#pragma warning restore RECS0108
