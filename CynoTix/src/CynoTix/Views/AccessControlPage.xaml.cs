/*
 * Page that, on each appearance, hides any open loading dialog and passes the event to its
 * AccessControlViewModel binding context, and pops itself off the navigation stack when a
 * "NavigateBack" property change arrives.
 */
using System.ComponentModel;
using Acr.UserDialogs;
using CynoTix.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CynoTix.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AccessControlPage : ContentPage
    {
        public AccessControlPage()
        {
            this.InitializeComponent();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            UserDialogs.Instance.HideLoading();

            ((AccessControlViewModel)this.BindingContext).OnAppearing();
        }

        private void OnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only the "NavigateBack" name causes navigation; any other property change is
            // ignored.
            if (e.PropertyName.Equals("NavigateBack"))
            {
                this.Navigation.PopAsync();
            }
        }
    }
}
