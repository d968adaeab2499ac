/*
 * Shows a running workout on a map and passes page lifecycle events on to the view model bound in
 * XAML. The constructor gives the view model its workout id and listens to its PropertyChanged:
 * "Position" moves the map and extends an orange path, "Started" resets the last position, and
 * "NavigateBack" pops the page. _prevPosition and _currentPath carry state between updates.
 */
using CynoTix.ViewModels;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Maps;
using Xamarin.Forms.Xaml;

namespace CynoTix.ViewComponents
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class WorkoutsRealTimeMonitorPage : ContentPage
    {
        Position _prevPosition;
        Polyline _currentPath;
        public WorkoutsRealTimeMonitorPage(byte workoutId, double duration = 0)
        {
            InitializeComponent();
            InitMap();
            ((WorkoutsRealTimeMonitorViewModel)BindingContext).WorkoutId = workoutId;
            ((WorkoutsRealTimeMonitorViewModel)BindingContext).PropertyChanged += OnPropertyChanged;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            ((WorkoutsRealTimeMonitorViewModel)BindingContext).OnAppearing();
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            ((WorkoutsRealTimeMonitorViewModel)BindingContext).OnDisappearing();
        }

        void InitMap()
        {
            _currentPath = new Polyline
            {
                StrokeColor = Color.FromHex("e67e22"),
                StrokeWidth = 10

            };
        }

        void OnPositionChanged()
        {

            var started = ((WorkoutsRealTimeMonitorViewModel)BindingContext).WorkoutRunning;
            var newPost = ((WorkoutsRealTimeMonitorViewModel)BindingContext).LastPosition;



            // A zero latitude means no accepted point yet, which holds at first because Position
            // defaults to (0,0) and again after "Started".
            var isFirstPosition = _prevPosition.Latitude == 0;
            var distance = Distance.BetweenPositions(_prevPosition, newPost).Meters;
            // A fix closer than 10 meters to the last accepted point is ignored. Because
            // _prevPosition only advances on acceptance, steps of 6 m and then 6 m more are added
            // on the second step, at about 12 m.
            if (isFirstPosition || distance > 10)
            {
                if (isFirstPosition)
                {
                    var pin = new Pin()
                    {
                        Label = DateTime.Now.ToString("HH:mm:ss"),
                        Type = PinType.Place,
                        Position = newPost,
                    };
                    // The first accepted point replaces any earlier pin with one labeled by the
                    // current time.
                    map.Pins.Clear();
                    map.Pins.Add(pin);
                }

                _prevPosition = newPost;
                // Reusing the visible span recenters the map without changing zoom.
                var mapSpan = new MapSpan(newPost, map.VisibleRegion.LatitudeDegrees, map.VisibleRegion.LongitudeDegrees);
                map.MoveToRegion(mapSpan);
                // Before the workout starts, the map follows the user but draws no path.
                if (started)
                {
                    _currentPath.Geopath.Add(newPost);
                    // Removing and re-adding the same polyline makes the map redraw it with the
                    // new point.
                    map.MapElements.Clear();
                    map.MapElements.Add(_currentPath);
                }
            }
        }
        void OnPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName.Equals("NavigateBack"))
            {
                Navigation.PopAsync();
                return;
            }
            if (e.PropertyName.Equals("Position"))
            {
                OnPositionChanged();
                return;
            }
            if (e.PropertyName.Equals("Started"))
            {
                _prevPosition = new Position(0, 0);
            }
        }
    }
}
