/*
 * Shows a list of places beside a map whose BindingContext is cast to PlacesViewModel throughout,
 * and forwards the page's appearing and disappearing to that view model. A property-change handler
 * routes view-model notifications by name: "NavigateBack" pops the page, "Location" redraws the
 * position ring, and "Places" rebuilds the pins. Tapping a list row highlights it and recenters
 * the map on that place. The row buttons pass the place's phone, email or address to
 * ExternalAppLink. The two fields carry state between calls: the highlighted row and the ring
 * currently on the map.
 */
using CynoTix.ViewModels;
using CynoTix.Views;
using BelriTro.Helpers;
using BelriTro.Models;
using System;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Forms.Maps;
using CynoTix.ViewComponents;

namespace CynoTix.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PlacesPage : ContentPage
    {
        /// <summary>
        /// Row stack tapped last, kept so the next tap can reset its background.
        /// </summary>
        private StackLayout _currentSelectedViewCell;
        /// <summary>
        /// Ring currently on the map, kept so the next SetPositionMarker call can remove it.
        /// </summary>
        private Circle _positionCircle;

        public PlacesPage()
        {
            InitializeComponent();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            ((PlacesViewModel) BindingContext).OnAppearing();
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            ((PlacesViewModel) BindingContext).OnDisappearing();
        }

        private void SetPositionMarker()
        {
            var location = ((PlacesViewModel)BindingContext).Location;
            if (location == null)
                return;

            Position position = new Position(location.Latitude, location.Longitude);
            
            Circle circle = new Circle
            {
                Center = position,
                Radius = new Distance(1000),
                StrokeColor = Color.FromHex("#883498db"),
                StrokeWidth = 10,
                FillColor = Color.FromHex("#882980b9")
            };
            // The circle is replaced on every Location change, so only one 1000 m ring stays on the map.
            if (_positionCircle != null)
                map.MapElements.Remove(_positionCircle);
            map.MapElements.Add(circle);
            _positionCircle = circle;

            // With no visible region yet, the first fix zooms to the 1000 m radius around the
            // user.
            if (map.VisibleRegion == null)
            {
                map.MoveToRegion(MapSpan.FromCenterAndRadius(position, circle.Radius));
                return;
            }
            // Otherwise the current zoom is kept and only the centre moves; a 0.05 by 0.08 degree
            // view stays 0.05 by 0.08 around the new position.
            var dLat = map.VisibleRegion.LatitudeDegrees;
            var dLong = map.VisibleRegion.LongitudeDegrees;
            
            MapSpan span = new MapSpan(position, dLat, dLong);
            map.MoveToRegion(span);
        }

        private void SetPlacesPin()
        {

            // Pins are cleared and rebuilt from a snapshot of Places; places missing either
            // coordinate get no pin.
            var places = ((PlacesViewModel)BindingContext).Places.ToList();
            Pin firstPin = null;
            Pin pin;
            map.Pins.Clear();

            foreach(var place in places)
            {
                if (place.Latitude != null && place.Longitude != null)
                {
                    var _pin = new Pin
                    {
                        Label = place.Name1,
                        Address = place.FormattedAddress,
                        Position = new Position((double)place.Latitude,(double) place.Longitude),
                        Type = PinType.SearchResult,
                    };

                    pin = _pin;
                    map.Pins.Add(pin);

                    // firstPin is the first place in list order that has both coordinates.
                    if (firstPin == null)
                        firstPin = pin;
                }
            };

            var location = ((PlacesViewModel)BindingContext).Location;
            if (location != null && firstPin != null)
            {
                var position = new Position(location.Latitude, location.Longitude);
                // The radius is the user-to-first-pin distance, so a pin 3 km away gives a 3 km
                // radius around the user and the pin stays in view.
                var distance = Distance.BetweenPositions(position, firstPin.Position);
                var mapSpan  = MapSpan.FromCenterAndRadius(position, distance);
                map.MoveToRegion(mapSpan);
            }  
        }
        
        private void ListItem_Tapped(object sender, EventArgs e)
        {
            // Only one row is highlighted at a time: the previous row is reset before the new one
            // is coloured.
            if (_currentSelectedViewCell != null)
            {
                _currentSelectedViewCell.BackgroundColor = Color.Transparent;
            }

            _currentSelectedViewCell =  (StackLayout) sender;
            _currentSelectedViewCell.BackgroundColor = Color.LightGray;


            // The tapped row's BindingContext is expected to be a PlacesLog; a place without
            // coordinates only changes the highlight.
            var _selectedPlace = (PlacesLog)_currentSelectedViewCell.BindingContext;

            if (_selectedPlace.Latitude.HasValue && _selectedPlace.Longitude.HasValue)
            {
                var position = new Position((double)_selectedPlace.Latitude, (double)_selectedPlace.Longitude);

                var dLat = map.VisibleRegion.LatitudeDegrees;
                var dLong = map.VisibleRegion.LongitudeDegrees;
                MapSpan span = new MapSpan(position, dLat, dLong);
                map.MoveToRegion(span);

            }
        }
        
        private void LstPlaces_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            var t = (ListView)sender;
            // Clearing SelectedItem turns off the ListView's own selection so only the manual
            // highlight shows.
            t.SelectedItem = null;
        }
        
        
        
        private void OnPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Property names not matched here are ignored.
            if (e.PropertyName.Equals("NavigateBack"))
            {
                Navigation.PopAsync();
            } else if (e.PropertyName.Equals("Location"))
            {
                SetPositionMarker();
            }  else if (e.PropertyName.Equals("Places"))
            {
                SetPlacesPin();
            }
        }
        
        private void Call_Clicked(object sender, EventArgs e)
        {
            var _selectedPlace = (PlacesLog)((Button)sender).BindingContext;
            ExternalAppLink.OpenTelephoneLink(_selectedPlace.PhoneNumber);
        }

        private void Email_Clicked(object sender, EventArgs e)
        {
            var _selectedPlace = (PlacesLog)((Button)sender).BindingContext;
            // The email link is opened with an empty subject and body.
            ExternalAppLink.OpenEmailLink(_selectedPlace.Email, "", "");
        }
        
        private void Navigate_Clicked(object sender, EventArgs e)
        {
            var _selectedPlace = (PlacesLog)((Button)sender).BindingContext;
            // Directions use the formatted address, not the stored coordinates.
            ExternalAppLink.OpenDirectionsLink(_selectedPlace.FormattedAddress);
        }
    }
}
