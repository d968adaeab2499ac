/*
 * Hosts the body pressure calibration screen: the constructor hands the given subject log to the
 * page's view model, appearance is forwarded to that view model, and the view model's named
 * property notifications become dialogs or a back navigation.
 */
using System.ComponentModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Acr.UserDialogs;

namespace CynoTix.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class UserBodyPressureCalibrationPage : ContentPage
    {
        public UserBodyPressureCalibrationPage(IxreLio.Models.Subjectslog subjectslog)
        {
            // This must run before the cast below, which relies on the BindingContext set from
            // XAML being that view model.
            InitializeComponent();
            ((ViewModels.UserBodyPressureCalibrationViewModel)BindingContext).Subjectslog=subjectslog; 
        }

        protected override void OnAppearing()
        {
            ((ViewModels.UserBodyPressureCalibrationViewModel)BindingContext).OnAppearing();
        }

        private void OnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Runs on every notification, before the name checks, so a loading indicator is
            // dismissed even for names no branch matches.
            UserDialogs.Instance.HideLoading(); 
            if (e.PropertyName.Equals("NavigateBack"))
            {
                Navigation.PopAsync();
            }
            else if (e.PropertyName.Equals("CalibrationError"))
            {
                UserDialogs.Instance.Alert(assets.resources.Languages.userbpcalibration_calibrationerror_text, assets.resources.Languages.userbpcalibration_calibrationerror_title);
            }
            else if (e.PropertyName.Equals("DeviceError"))
            {
                UserDialogs.Instance.Alert(assets.resources.Languages.userbpcalibration_deviceerror_text, assets.resources.Languages.userbpcalibration_calibrationerror_title);
            }
            else if (e.PropertyName.Equals("CalibrationSuccess"))
            {
                UserDialogs.Instance.Alert(assets.resources.Languages.userbpcalibration_devicesuccess_text);
            }
        }
    }
}
