/*
 * Hosts a page that shows one pharmacy, a searchable list of pharmaceuticals and an optional
 * camera photo. Both constructors build a view model, fill its list with mock data and set it as
 * the binding context before the XAML loads. Typing in the search box swaps the list's items for a
 * filtered set, and a captured photo is shown in an image.
 */
using System;
using CynoTix.Models;
using CynoTix.Services;
using CynoTix.ViewModels;
using Newtonsoft.Json;
using Xamarin.Essentials;
using Xamarin.Forms;

using Plugin.Media;

namespace CynoTix.Views
{
    public partial class Ricetta : ContentPage
    {
        /// <summary>
        /// With no pharmacy passed in, a fixed sample pharmacy is used.
        /// </summary>
        public Ricetta()
        {
            var ricettaViewModel = new RicettaViewModel
            {
                Pharmacy = new Pharmacy
                {
                    Name = "Farmacia Viola",
                    Address = "Via Viola 1",
                    City = "San Martino del Lago",
                    Postcode = "10123",
                    State = "CR",
                    Distance = "150",
                    OpeningTimes = "8:30 - 12:30 ; 14:00 - 19:00"
                }
            };
            LoadPharmaceuticalList(ricettaViewModel);

            // Set before InitializeComponent so bindings find the already-filled view model when
            // the page is built.
            BindingContext = ricettaViewModel;
            InitializeComponent();
        }

        public Ricetta(Pharmacy pharmacySelected)
        {
            var ricettaViewModel = new RicettaViewModel
            {
                Pharmacy = pharmacySelected
            };
            LoadPharmaceuticalList(ricettaViewModel);

            BindingContext = ricettaViewModel;
            InitializeComponent();
        }

        protected override void OnAppearing()
        {
            // Dismisses any loading dialog still open once the page is on screen.
            Acr.UserDialogs.UserDialogs.Instance.HideLoading();
        }

        void LoadPharmaceuticalList(RicettaViewModel ricettaViewModel)
        {
            ricettaViewModel.SetPharmaceuticalListMock();
        }

        void ImageButtonResize_Clicked(System.Object sender, System.EventArgs e)
        {

            Navigation.PopAsync();
        }

        void LstPharmaceutical_ItemSelected(System.Object sender, Xamarin.Forms.SelectedItemChangedEventArgs e)
        {
            // Clearing the selection drops the highlight and lets the same row be tapped again.
            lstPharmaceutical.SelectedItem = null;
        }

        void ImageButtonResize_Clicked_1(System.Object sender, System.EventArgs e)
        {

        }

        void txtSearch_TextChanged(System.Object sender, Xamarin.Forms.TextChangedEventArgs e)
        {
            // Each keystroke replaces the items with the view model's filter result for the new
            // text.
            lstPharmaceutical.ItemsSource = ((RicettaViewModel)BindingContext).GetPharmaceuticals(e.NewTextValue);
        }

        async void CmdCamera_Clicked(System.Object sender, System.EventArgs e)
        {
            // Returns null if the user cancels the camera, so nothing changes then.
            var photo = await CrossMedia.Current.TakePhotoAsync(new Plugin.Media.Abstractions.StoreCameraMediaOptions());

            if (photo != null)
            {
				// The factory supplies a stream with the image rotated for display.
				imgPhoto.Source = ImageSource.FromStream(() => {return photo.GetStreamWithImageRotatedForExternalStorage();});
                imgPhoto.IsVisible = true;
            }
        }
    }
}
