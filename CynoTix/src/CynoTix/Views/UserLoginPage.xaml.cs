/*
 * Turns named property-change notifications into navigation: going back, routing a user who has
 * just logged in, or opening registration. Any other property name is ignored. After login, the
 * user's state is checked in a fixed order, and the first condition that matches picks the page
 * that replaces the app's root page.
 */
using System;
using System.ComponentModel;
using CynoTix.ViewModels;
using IxreLio.Models;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CynoTix.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class UserLoginPage : ContentPage
    {

        public UserLoginPage()
        {
            InitializeComponent();
        }

        async void OnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case "NavigateBack":
                    // Only this case pops the current page off the navigation stack. The other
                    // cases replace the whole root page instead.
                    await Navigation.PopAsync();
                    break;
                case "LoginSuccess":
                    // The checks run in order, so an anonymous user goes straight to the main page
                    // even if their privacy or profile checks would fail.
                    Subjectslog user = await Subjectslog.FindLoggedUser();
                    if (user.IsAnonymous)
                    {
                        Application.Current.MainPage = new NavigationPage(new MainPage("login"));
                    }
                    else if (!user.IsPrivacyValid())
                    {
                        Application.Current.MainPage = new UserPrivacyPage(user,"wizard");
                    }
                    else if (user.IsIncomplete())
                    {
                        Application.Current.MainPage = new UserConfigPage(user, UserConfigContext.Wizard);
                    }
                    else if (Globals.AppConfig.Services.ContainsKey("device")) 
                    {
                        Application.Current.MainPage = new DevicesSearchPage("wizard");
                    }else
                    {
                        Application.Current.MainPage = new NavigationPage( new MainPage("login"));
                    }
                    break;
                case "RegisterCommand":
                    Application.Current.MainPage = new NavigationPage(new UserRegisterPage());
                    break;
            }
            
        }
    }
}
