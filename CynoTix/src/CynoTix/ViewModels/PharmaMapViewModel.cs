/*
 * Finds pharmacies for a map screen. When the page appears it gets the device position through
 * Xamarin.Essentials Geolocation, falling back to the logged subject's last stored GPS
 * measurement, and then asks the Google Places API for pharmacies around that position. A search
 * text switches to a Places text search biased toward the same position, and clearing the search
 * goes back to the nearby list. Results become Pharmacy items in Pharmacies, and OnDisappearing
 * cancels pending location and search requests through their CancellationTokenSource fields.
 */
using Acr.UserDialogs;
using CynoTix.Models;
using BelriTro.Helpers;
using BelriTro.Models;
using BelriTro.ViewModels;
using IxreLio.Models;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Essentials;
using Xamarin.Forms;

using Location = Xamarin.Essentials.Location;

namespace CynoTix.ViewModels
{
    internal class PharmaMapViewModel : BaseViewModel
    {
        #region Properties
        /// <summary>
        /// Location is a public field rather than a property, so every assignment is followed by a
        /// manual OnPropertyChanged("Location").
        /// </summary>
        public Location Location;

        // propriety di ricerca
        CancellationTokenSource _ctsLocation;
        /// <summary>
        /// Replaced for each text search. The previous source is cancelled first, so an earlier
        /// pending request is abandoned.
        /// </summary>
        CancellationTokenSource _ctsSearch;
        System.Timers.Timer _searchTimer;

        ObservableCollection<Prescription> _prescriptions;
        List<Pharmacy> _pharmacies = new List<Pharmacy>();
        Pharmacy _pharmacySelected;
        Prescription _prescriptionSelected;

        string _searchText;

        public List<Pharmacy> Pharmacies
        {
            get
            {
                return _pharmacies;
            }
            set { SetProperty(ref _pharmacies, value); }
        }

        /// <summary>
        /// Propietà per l'elenco delle prescrizioni cercate
        /// </summary>
        public ObservableCollection<Prescription> Prescriptions
        {
            get { return _prescriptions; }
            set { SetProperty(ref _prescriptions, value); }
        }

        public Pharmacy PharmacySelected
        {
            get { return _pharmacySelected; }
            set { SetProperty(ref _pharmacySelected, value); }
        }

        public Prescription PrescriptionSelected
        {
            get { return _prescriptionSelected; }
            set { SetProperty(ref _prescriptionSelected, value); }
        }

        public bool IsSendButtonEnabled
        {
            get { return (PharmacySelected != null && PrescriptionSelected != null); }
        }

        /// <summary>
        /// Proprietà per ricerca con map e prescrizioni
        /// </summary>
        public string SearchText
        {
            get { return _searchText; }
            set { SetProperty(ref _searchText, value); }
        }

        #endregion

        #region Methods

        #region Gestione geolocalizzazione

        /// <summary>
        /// Shows the loading dialog and starts the location lookup without awaiting it.
        /// GetNearbyPharmacies or LocationError hides the dialog when the lookup ends.
        /// </summary>
        public override void OnAppearing()
        {
            UserDialogs.Instance.ShowLoading();
            GetCurrentLocation();
        }

        /// <summary>
        /// Cerca le farmacie nel raggio indicato attorno alla posizione corrente
        /// </summary>
        /// <returns></returns>
        public async Task GetNearbyPharmacies(double metersRadius = 4000)
        {
            try
            {
                UserDialogs.Instance.ShowLoading();
                // The en-IN culture formats coordinates with a period as the decimal separator
                // whatever the device culture. Under an Italian culture, 45.46 would otherwise
                // become "45,46" in the location parameter.
                CultureInfo culture = new CultureInfo("en-IN");
                // Location must already hold a position. If it is null, the exception goes to
                // Globals.ManageException and Pharmacies keeps its previous value.
                string lat = Location.Latitude.ToString(culture);
                string lng = Location.Longitude.ToString(culture);

                // Asks for places of type pharmacy within metersRadius meters (4 km by default) of
                // the position.
                Uri uri = new Uri(Globals.PlacesApiUrl + "nearbysearch/json?" +
                $"location={lat},{lng}&" +
                $"radius={metersRadius.ToString()}&" +
                "type=pharmacy&" +
                $"key={Globals.GoogleMapsKey}");


                HttpClient client = new HttpClient();
                HttpResponseMessage response = await client.GetAsync(uri);

                if (response.IsSuccessStatusCode)
                {
                    GooglePlaceSearchResponse result = JsonConvert.DeserializeObject<GooglePlaceSearchResponse>(await response.Content.ReadAsStringAsync());
                    SetPharmacyList(result.Result);
                }
                else
                {
                    LocationError("Impossibile scaricare elenco farmacie nelle vicinanze");
                   
                }
            }
            catch (Exception ex)
            {
                Globals.ManageException(ex);
            }
            finally {
                UserDialogs.Instance.HideLoading();
            }
        }

        private async Task ClearPharmacies()
        {
            SearchText = "";
            await GetNearbyPharmacies();
        }

        private async Task FindPharmacies()
        {

            // A null or empty search text falls back to the nearby search instead of a text query.
            if (string.IsNullOrEmpty(_searchText))
            {
                await GetNearbyPharmacies();
                return;
            }

            try
            {
                UserDialogs.Instance.ShowLoading();
                string otherParams = "";
                // Without a position the text search is not biased to any place. With one, it adds
                // the position and a radius of 100000 m (100 km).
                if (Location != null)
                {
                    CultureInfo culture = new CultureInfo("en-IN");
                    string lat = Location.Latitude.ToString(culture);
                    string lng = Location.Longitude.ToString(culture);
                    otherParams = "&location=" + lat + "," + lng + "&radius=" + 100000.ToString();
                }
                // The search text is escaped so spaces and symbols survive in the query: "farmacia
                // centrale" becomes "farmacia%20centrale".
                Uri uri = new Uri(Globals.PlacesApiUrl + "textsearch/json?" +
                $"query={Uri.EscapeDataString(_searchText)}" + otherParams + "&type=pharmacy&" +
                $"key={Globals.GoogleMapsKey}");

                // Cancelling the previous token makes that earlier GetAsync throw a cancellation
                // exception, which its own catch block passes to Globals.ManageException.
                if (_ctsSearch != null)
                    if (!_ctsSearch.IsCancellationRequested) _ctsSearch.Cancel();
                HttpClient client = new HttpClient();
                _ctsSearch = new CancellationTokenSource();
                HttpResponseMessage response = await client.GetAsync(uri, _ctsSearch.Token);

                if (response.IsSuccessStatusCode)
                {
                    GooglePlaceSearchResponse result = JsonConvert.DeserializeObject<GooglePlaceSearchResponse>(await response.Content.ReadAsStringAsync());
                    SetPharmacyList(result.Result);
                }
                else
                {
                    LocationError("Impossibile scaricare elenco farmacie nelle vicinanze");

                }
            }
            catch (Exception ex)
            {
                Globals.ManageException(ex);
            }
            finally
            {
                UserDialogs.Instance.HideLoading();
            }
        }

        /// <summary>
        ///     Set del campo pharmacy loading dalla lista di risultati della richiesta
        /// </summary>
        /// <param name="placeItems"></param>
        private void SetPharmacyList(System.Collections.Generic.List<GooglePlaceItem> placeItems)
        {
            // Each Places result becomes a Pharmacy with its name, its vicinity as the address and
            // its position.
            List<Pharmacy> tempList = new List<Pharmacy>();
            foreach (GooglePlaceItem googlePlaceItem in placeItems)
            {
                
                tempList.Add(new Pharmacy() { Name = googlePlaceItem.Name, Address = googlePlaceItem.Vicinity,  Position = googlePlaceItem.Location.Position  });
            }
            Pharmacies = tempList;
            // Resetting the selection makes IsSendButtonEnabled false until a pharmacy from the
            // new list is picked.
            PharmacySelected = null;
        }

        /// <summary>
        /// Hides the loading dialog before showing the alert. The alert is started without
        /// awaiting, so the caller continues at once.
        /// </summary>
        private void LocationError(string message)
        {
            UserDialogs.Instance.HideLoading();
            UserDialogs.Instance.AlertAsync(message);
        }

        /// <summary>
        ///     Recupera l'ultimo valore di posizionamento se la localizzazione block non va
        /// </summary>
        /// <param name="failMessage">Messaggio da mostrare se l'ultima posizione non esiste oppure si è trovato l'errore</param>
        /// <returns></returns>
        private async Task TryGetLastLocation(string failMessage)
        {
            MeasuresLog lastGpsMeasure;
            try
            {
                // Fetches the logged subject's most recent measurement with code 104, in
                // descending order. If the lookup throws, only failMessage is shown.
                lastGpsMeasure = await MeasuresLog.GetLast((await Subjectslog.FindLoggedUser()).Id2, null, 104, null, "DESC");
            }
            catch (Exception)
            {
                LocationError(failMessage);
                return;
            }
            if (lastGpsMeasure != null)
            {
                // Value1 and Value2 of the stored measurement are used as latitude and longitude.
                Location = new Location(lastGpsMeasure.Value1, lastGpsMeasure.Value2);
                OnPropertyChanged("Location");
                await GetNearbyPharmacies();
                return;
            }

            // When there is no stored measurement either, only the alert is shown and Pharmacies
            // keeps its previous value.
            LocationError(failMessage);
        }

        /// <summary>
        /// Recupero della posizione del device attraverso XEssentials
        /// </summary>
        /// <returns></returns>
        private async Task GetCurrentLocation()
        {
            try
            {
                // Uses medium accuracy with a 10-second timeout. The token kept in _ctsLocation
                // lets OnDisappearing cancel the request.
                GeolocationRequest request = new GeolocationRequest(GeolocationAccuracy.Medium, TimeSpan.FromSeconds(10));

                _ctsLocation = new CancellationTokenSource();

                Location location = await Geolocation.GetLocationAsync(request, _ctsLocation.Token);

                if (location != null)
                {
                    Location = location;
                    OnPropertyChanged("Location");
                    await GetNearbyPharmacies();
                    return;
                }
                // A null position and every exception case below take the same fallback. They
                // differ only in the message shown when no stored position exists either.
                await TryGetLastLocation("La geolocalizzazione ho tornato una posizione non valida");
                return;
            }
            catch (FeatureNotSupportedException)
            {
                await TryGetLastLocation("Geolocalizzazione non supportata dal device in uso");
                return;
            }
            catch (FeatureNotEnabledException)
            {
                await TryGetLastLocation("Geolocalizzazione non abilitata");
                return;
            }
            catch (PermissionException)
            {
                await TryGetLastLocation("L'app non ha i permessi per usare la geolocalizzazione");
                return;
            }
            catch (Exception)
            {
                await TryGetLastLocation("Impossibile recuperare la posizione del device");
                return;
            }
        }

        #endregion

        /// <summary>
        /// Each source is checked for null because either may not have been created yet, and a
        /// source is cancelled only if it was not cancelled before.
        /// </summary>
        public override void OnDisappearing()
        {
            if (_ctsLocation != null)
                if (!_ctsLocation.IsCancellationRequested)
                    _ctsLocation.Cancel();
            if (_ctsSearch != null)
                if (!_ctsSearch.IsCancellationRequested)
                    _ctsSearch.Cancel();
        }
        #endregion

        #region Commands
        /// <summary>
        /// Raises PropertyChanged with the name "SendEmail" as a signal to listeners instead of
        /// acting itself. It does so only when both a pharmacy and a prescription are selected.
        /// </summary>
        public ICommand SendEmailButtonCommand => new Command((item) => { if (IsSendButtonEnabled) OnPropertyChanged("SendEmail"); });

        /// <summary>
        /// Raises "AddNewPrescription" as a signal to listeners, with no condition.
        /// </summary>
        public ICommand AddNewPrescription => new Command((item) => { OnPropertyChanged("AddNewPrescription"); });

        /// <summary>
        /// The returned tasks are not awaited. Errors inside are handled by the methods' own catch
        /// blocks.
        /// </summary>
        public ICommand SearchCommand => new Command(() => FindPharmacies());
        public ICommand ClearSearchCommand => new Command(() => ClearPharmacies());
        #endregion
    }
}
