using CynoTix.ViewModels;
using System.ComponentModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CynoTix.Views
{
    /// <summary>
    /// First screen: shows the app name and the first-activation note; once the view-model has
    /// checked the internet connection it signals NavigateNext and the login page takes over.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class WelcomePage : ContentPage
    {
        public WelcomePage()
        {
            InitializeComponent();
            ((WelcomeViewModel)BindingContext).PropertyChanged += OnPropertyChanged;
        }

        private void OnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(WelcomeViewModel.NavigateNext))
                Application.Current.MainPage = new UserLoginPage();
        }
    }
}
