/*
 * Code-behind for a registration page that passes its appearance on to the UserRegisterViewModel
 * and turns the view model's property-change names into navigation or an error alert. Two focus
 * handlers change the case of Entry text.
 */
using System;
using System.ComponentModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using CynoTix.ViewModels;

namespace CynoTix.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class UserRegisterPage : ContentPage
    {
        public UserRegisterPage()
        {
            InitializeComponent();
        }

        /// <summary>
        /// BindingContext must already be a UserRegisterViewModel here, or the cast throws
        /// InvalidCastException.
        /// </summary>
        protected override void OnAppearing()
        {
            ((UserRegisterViewModel)BindingContext).OnAppearing();
        }

        private void OnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {           
            // Property names act as signals, and any name other than these three is ignored.
            if (e.PropertyName.Equals("NavigateNext"))
            {
                // Assigning MainPage swaps the whole root for the privacy page rather than pushing
                // onto the current stack.
                Application.Current.MainPage = new NavigationPage(new UserPrivacyPage(((UserRegisterViewModel)BindingContext).Subjectslog, "wizard"));                
            }
            else if (e.PropertyName.Equals("NavigateBack"))
            {
                Application.Current.MainPage = new UserLoginPage();
            }
            else if (e.PropertyName.Equals("UserConfigError"))
            {
                DisplayAlert(assets.resources.Languages.userconfig_error_title, assets.resources.Languages.userconfig_error_text, assets.resources.Languages.ok);
            }
        }

        /// <summary>
        /// The ?. operator leaves null text as null instead of throwing.
        /// </summary>
        private void Entry_Uppercase(object sender, FocusEventArgs e)
        {
            (sender as Entry).Text = (sender as Entry).Text?.ToUpper();
        }

        private void Entry_Lowercase(object sender, FocusEventArgs e)
        {
            (sender as Entry).Text = (sender as Entry).Text?.ToLower();
        }
    }
}
