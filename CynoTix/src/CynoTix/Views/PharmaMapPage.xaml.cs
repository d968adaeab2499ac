/*
 * Shows the view model's pharmacies as map pins, the user's location as a circle, and a tappable
 * list of pharmacies. OnPropertyChanged dispatches view-model property names to page actions:
 * going back, opening prescriptions for the selected pharmacy, redrawing the location circle, or
 * rebuilding the pins. Tapping a list row highlights it, stores its Pharmacy as PharmacySelected
 * and recentres the map on it. OnAppearing and OnDisappearing forward to the view model.
 */
using System;
using System.Collections.Generic;

using System.ComponentModel;
using CynoTix.Models;
using CynoTix.ViewModels;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Maps;
using Xamarin.Forms.Xaml;

namespace CynoTix.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PharmaMapPage : ContentPage
    {
        bool isPinClicked;
        /// <summary>
        /// The currently highlighted list row, kept so the next tap can set it back to transparent.
        /// </summary>
        StackLayout _currentSelectedViewCell;
        /// <summary>
        /// The location circle currently on the map, kept so it can be removed before a new one is
        /// added.
        /// </summary>
        Circle _positionCircle;
        public PharmaMapPage()
        {
            InitializeComponent();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // Forgets the last highlighted row, so the next tap does not reset that row's
            // background.
            _currentSelectedViewCell = null;
            ((PharmaMapViewModel)BindingContext).OnAppearing();
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();

            ((PharmaMapViewModel)BindingContext).OnDisappearing();
        }

        /// <summary>
        /// Draws a 10 m circle at the view model's Location and recentres the map there. It does
        /// nothing when Location is null, and any exception goes to Globals.ManageException.
        /// </summary>
        void SetPositionMarker()
        {
            try
            {
                Location location = ((PharmaMapViewModel)BindingContext).Location;

                if (location == null)
                    return;

                Position position = new Position(location.Latitude, location.Longitude);

                Circle circle = new Circle
                {
                    Center = position,
                    Radius = new Distance(10)
                };
                // Both colours are #AARRGGBB, so an alpha of 88 makes them about 53% opaque.
                circle.StrokeColor = Color.FromHex("#883498db");
                circle.StrokeWidth = 10;
                circle.FillColor = Color.FromHex("#882980b9");
                // The circle is replaced on every Location change, so only one marker stays on the map.
                if (_positionCircle != null)
                    map.MapElements.Remove(_positionCircle);
                map.MapElements.Add(circle);
                _positionCircle = circle;

                // Reusing the visible region's degree spans keeps the current zoom and only moves
                // the centre.
                MapSpan span = new MapSpan(position, map.VisibleRegion.LatitudeDegrees, map.VisibleRegion.LongitudeDegrees);
                map.MoveToRegion(span);
            }
            catch (Exception ex)
            {
				Globals.ManageException(ex, "");
            }
        }

        /// <summary>
        /// Clears and re-adds one pin per pharmacy. The first pharmacy in the list sets the zoom
        /// radius. With an empty list, the pins are cleared and the map does not move.
        /// </summary>
        void SetPharmaciesPin()
        {
            List<Pharmacy> pharmacies = ((PharmaMapViewModel)BindingContext).Pharmacies;

            Pin pin;
            Pin centerPin = null;
            map.Pins.Clear();

            foreach (Pharmacy pharmacy in pharmacies)
            {
                pin = new Pin
                {
                    Label = pharmacy.Name,
                    Address = pharmacy.Address,
                    Type = PinType.SearchResult,
                    Position = pharmacy.Position
                };
                map.Pins.Add(pin);

                if (centerPin == null)
                    centerPin = pin;
            }

            Location location = ((PharmaMapViewModel)BindingContext).Location;

            if (location != null && centerPin != null)
            {
                Position position = new Position(location.Latitude, location.Longitude);

                // For example, if the first pharmacy is 800 m away, the region is centred on the
                // user with an 800 m radius, so that pharmacy sits at its edge.
                Distance distance = Distance.BetweenPositions(position, centerPin.Position);
                var span = MapSpan.FromCenterAndRadius(position, distance);

                map.MoveToRegion(span);
            }
        }

        private void ListItem_Tapped(object sender, EventArgs e)
        {
            if (_currentSelectedViewCell != null)
            {
                //Restore background of previous selected view cell to transparent color.
                _currentSelectedViewCell.BackgroundColor = Color.Transparent;
            }

            // The sender is the row's StackLayout, and its BindingContext is the Pharmacy it
            // shows.
            _currentSelectedViewCell = (StackLayout)sender;
            _currentSelectedViewCell.BackgroundColor = Color.LightGray;

            Pharmacy pharmacySelected = (Pharmacy)_currentSelectedViewCell.BindingContext;

            //Assign the current selected view cell item to PharmacySelected ViewModel.
            ((PharmaMapViewModel)BindingContext).PharmacySelected = pharmacySelected;


            // Centres on the tapped pharmacy while keeping the current zoom.
            MapSpan span = new MapSpan(pharmacySelected.Position, map.VisibleRegion.LatitudeDegrees, map.VisibleRegion.LongitudeDegrees);
            map.MoveToRegion(span);
        }

        private void LstPharmacies_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            // Clears the ListView's own selection on every change, so row highlighting comes only
            // from ListItem_Tapped.
            LstPharmacies.SelectedItem = null;
        }

        void OnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Each matching branch returns, so only the first matching name is handled.
            if (e.PropertyName.Equals("NavigateBack"))
            {
                Navigation.PopAsync();
                return;
            }

            if (e.PropertyName.Equals("NavigatePrescriptions"))
            {
                Pharmacy pharmacy = ((PharmaMapViewModel)BindingContext).PharmacySelected;
                // Without a selected pharmacy, this request is ignored.
                if (pharmacy != null)
                {
                    Navigation.PushAsync(new PharmaPrescriptionPage(pharmacy));
                }
                return;
            }

            if (e.PropertyName.Equals("Location"))
            {
                SetPositionMarker();
                return;
            }

            // Only a "Pharmacies" change rebuilds the pins. Any other name falls through without
            // doing anything.
            if (!e.PropertyName.Equals("PharmacySelected") && e.PropertyName.Equals("Pharmacies"))
            {
                SetPharmaciesPin();
            }

            return;
        }
    }
}
