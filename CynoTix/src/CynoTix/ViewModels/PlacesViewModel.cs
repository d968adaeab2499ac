/*
 * Shows places near the device's position, filtered by the search text. On appearing it shows a
 * loading dialog and asks the device for its position with medium accuracy and a 10 second
 * timeout. If that gives null or throws, it falls back to the last stored measure read for the
 * logged-in user, and if that is also missing it shows an alert. Once a position is set,
 * GetNearbyPlaces downloads places within the given radius and replaces Places. The search and
 * clear commands rerun that download with the current Location, so the position is only looked up
 * when the page appears.
 */
using System;
using System.Collections.ObjectModel;
using System.Threading;
using System.Threading.Tasks;
using System.Timers;
using System.Windows.Input;
using CynoTix.Views;
using BelriTro.Models;
using BelriTro.ViewModels;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace CynoTix.ViewModels
{
    class PlacesViewModel : BaseViewModel
    {
        /// <summary>
        /// This is a public field, not a property, so each place that assigns it raises
        /// OnPropertyChanged("Location") by hand.
        /// </summary>
        public Location Location;
        private CancellationTokenSource _ctsLocation;
        private CancellationTokenSource _ctsSearch;
        private System.Timers.Timer _searchTimer;
        private ObservableCollection<PlacesLog> _places;
        /// <summary>
        /// The whole collection is replaced on each download rather than edited in place, so
        /// bindings are notified through SetProperty.
        /// </summary>
        public ObservableCollection<PlacesLog> Places
        {
            get => this._places;
            set => this.SetProperty(ref this._places, value);
        }
        private string _searchText;
        public string SearchText
        {
            get => this._searchText;
            set => this.SetProperty(ref this._searchText, value);
        }
        public override void OnAppearing()
        {
            this.Title = Globals.AppConfig.Services["places"].Name1;
            Acr.UserDialogs.UserDialogs.Instance.ShowLoading();
            // This call is not awaited, so OnAppearing returns while the lookup and download run.
            // The loading dialog shown above is hidden later by GetNearbyPlaces or LocationError.
            GetCurrentLocation();
        }
        /// <summary>
        /// The default radius of 250000 meters is 250 km. A null result from PlacesLog.GetNearby
        /// gives an empty list instead of keeping the old one. Any exception shows an alert and
        /// leaves Places as it was. The finally block hides the loading dialog on every path,
        /// including the early return.
        /// </summary>
        public async Task GetNearbyPlaces(int metersRadius = 250000)
        {
            try
            {
                Acr.UserDialogs.UserDialogs.Instance.ShowLoading();
                var places = await PlacesLog.GetNearby(Location, SearchText, metersRadius);
                if (places == null)
                {
                    Places = new ObservableCollection<PlacesLog>();
                    return;
                }
                Places = new ObservableCollection<PlacesLog>(places);
            }
            catch (Exception ex)
            {
                LocationError("Impossibile scaricare elenco strutture nelle vicinanze");
                Globals.ManageException(ex, "");
            }
            finally
            {
                Acr.UserDialogs.UserDialogs.Instance.HideLoading();
            }
        }
        async Task ClearPlaces()
        {
            // The filter is reset to an empty string, then the list reloads with the same Location
            // and the default radius.
            SearchText = "";
            await GetNearbyPlaces();
        }
        async Task FindPlaces()
        {
            await GetNearbyPlaces();
        }
        /// <summary>
        /// AlertAsync is not awaited, so the caller carries on and returns while the alert is still
        /// shown.
        /// </summary>
        private void LocationError(string message)
        {
            Acr.UserDialogs.UserDialogs.Instance.HideLoading();
            Acr.UserDialogs.UserDialogs.Instance.AlertAsync(message);
        }
        /// <summary>
        /// This fallback is used when the device gives no position. Value1 and Value2 of the stored
        /// measure become the two Location constructor arguments, latitude then longitude. The
        /// result of FindLoggedUser is dereferenced directly.
        /// </summary>
        private async Task TryGetLastLocation(string failMessage)
        {
            var lastLocation = await BelriTro.Models.MeasuresLog.GetLast((await IxreLio.Models.Subjectslog.FindLoggedUser()).Id2, null, 104);
            if (lastLocation != null)
            {
                Location = new Location(lastLocation.Value1, lastLocation.Value2);
                OnPropertyChanged("Location");
                await GetNearbyPlaces();
            }
            else
            {
                LocationError(failMessage);
            }
        }
        private async Task GetCurrentLocation()
        {
            try
            {
                // _ctsLocation lets OnDisappearing cancel a lookup that is still pending when the
                // page goes away.
                var request = new GeolocationRequest(GeolocationAccuracy.Medium, TimeSpan.FromSeconds(10));
                _ctsLocation = new CancellationTokenSource();
                var location = await Geolocation.GetLocationAsync(request, _ctsLocation.Token);
                if (location != null)
                {
                    Location = location;
                    OnPropertyChanged("Location");
                    await GetNearbyPlaces();
                    return;
                }
                // A null position from the device is treated like a failure and goes to the stored
                // fallback.
                await TryGetLastLocation("La geolocalizzazione ho tornato una posizione non valida");
            }
            catch (FeatureNotSupportedException)
            {
                // Each known geolocation failure, and any other exception, tries the stored
                // position and passes its own message, which is shown only if that fallback also
                // fails.
                await TryGetLastLocation("Geolocalizzazione non supportata dal device in uso");
            }
            catch (FeatureNotEnabledException)
            {
                await TryGetLastLocation("Geolocalizzazione non abilitata");
            }
            catch (PermissionException)
            {
                await TryGetLastLocation("L'app non ha i permessi per usare la geolocalizzazione");
            }
            catch (Exception)
            {
                await TryGetLastLocation("Impossibile recuperare la posizione del device");
            }
        }
        public override void OnDisappearing()
        {
            // Only a pending position lookup is cancelled here. A download that GetNearbyPlaces
            // has already started keeps running.
            if (_ctsLocation != null && !_ctsLocation.IsCancellationRequested)
                _ctsLocation.Cancel();
            if (_ctsSearch != null && !_ctsSearch.IsCancellationRequested)
                _ctsSearch.Cancel();
        }
        /// <summary>
        /// A new Command is built on each read of the property. The task from FindPlaces is
        /// discarded, so errors surface only through the catch in GetNearbyPlaces.
        /// </summary>
        public ICommand SearchCommand => new Command(() => FindPlaces());
        public ICommand ClearSearchCommand => new Command(() => ClearPlaces());
    }
}
