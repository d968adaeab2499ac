/*
 * Page that hides the loading dialog when shown, passes the appearing event to its view model, and
 * leaves itself when a NavigateBack property change is reported.
 */
using CynoTix.ViewModels;
using System.ComponentModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CynoTix.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AccessControlGreenPassPage : ContentPage
    {
        public AccessControlGreenPassPage()
        {
            InitializeComponent();
        }
        protected override void OnAppearing()
        {
            base.OnAppearing();
            Acr.UserDialogs.UserDialogs.Instance.HideLoading();
            ((AccessControlGreenPassViewModel)BindingContext).OnAppearing();
        }
        void OnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only the NavigateBack name pops the page; every other property change is ignored.
            if (e.PropertyName.Equals("NavigateBack"))
            {
                Navigation.PopAsync();
            }
        }
    }
}
