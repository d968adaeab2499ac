/*
 * Hides the loading dialog once the page appears and clears each list selection so that rows can
 * be tapped again. When told that "NavigateBack" changed, it updates the medical passport through
 * the view model, then leaves the page.
 */
using System.ComponentModel;
using CynoTix.ViewComponents;
using CynoTix.ViewModels;
using Acr.UserDialogs;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CynoTix.Views
{
    public partial class MedicalPassportPage : ContentPage
    {
        public MedicalPassportPage()
        {
            InitializeComponent();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // Hide the waiting dialog
            UserDialogs.Instance.HideLoading();
        }

        /// <summary>
        /// Setting SelectedItem to null removes the highlight and lets the same row be selected
        /// again.
        /// </summary>
        private void LstDocuments_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            ((ListView) sender).SelectedItem = null;
        }

        private async void OnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only "NavigateBack" triggers the update and then PopAsync; other property names are
            // ignored.
            if (e.PropertyName == "NavigateBack")
            {
                ((MedicalPassportViewModel)BindingContext).UpdateMedicalPassport();
                await Navigation.PopAsync();
            }
        }
    }
}
