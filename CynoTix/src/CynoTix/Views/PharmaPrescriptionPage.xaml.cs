/*
 * Shows prescriptions for the pharmacy handed to the constructor and passes that pharmacy,
 * lifecycle events and tapped prescriptions to the PharmaPrescriptionViewModel held in the binding
 * context. A NavigateBack property change pops the page.
 */
using CynoTix.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using Acr.UserDialogs;
using CynoTix.Models;

namespace CynoTix.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PharmaPrescriptionPage : ContentPage
    {
        public PharmaPrescriptionPage(Pharmacy pharmacy)
        {
            // The binding context must already be a PharmaPrescriptionViewModel after this call,
            // because every cast with as would give null and the member access would throw.
            InitializeComponent();
            (BindingContext as PharmaPrescriptionViewModel).PharmacySelected = pharmacy;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            (BindingContext as PharmaPrescriptionViewModel).OnAppearing();
            UserDialogs.Instance.HideLoading();
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            (BindingContext as PharmaPrescriptionViewModel).OnDisappearing();
        }

        private void LstPrescription_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            var item = e.Item as Prescription;
            (BindingContext as PharmaPrescriptionViewModel).PrescriptionSelected = item;
        }

        private void LstPrescription_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            var lst = (ListView)sender;
            // Clearing the selection leaves no row highlighted, so the same prescription can be
            // tapped again; the tap handler records the choice instead.
            lst.SelectedItem = null;
        }

        private void OnPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName.Equals("NavigateBack"))
            {
                Navigation.PopAsync();
            }
        }
    }
}
