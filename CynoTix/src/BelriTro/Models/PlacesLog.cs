using BelriTro.Services.Cloud;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Net.Http;
using System.Threading.Tasks;
using Xamarin.Essentials;

namespace BelriTro.Models
{
    /// <summary>
    /// A care facility of the "places" service, as the server lists it.
    /// </summary>
    public class PlacesLog
    {
        public string Name1 { get; set; }
        public string Name2 { get; set; }
        public string Notes1 { get; set; }
        public string FormattedAddress { get; set; }
        public string PhoneNumber { get; set; }
        public string Email { get; set; }
        public double? Latitude { get; set; }
        public double? Longitude { get; set; }

        /// <summary>
        /// Facilities within metersRadius of the location whose text matches searchText (all of
        /// them when it is empty); null when the server has none (404).
        /// </summary>
        public static async Task<List<PlacesLog>> GetNearby(Location location, string searchText, int metersRadius)
        {
            return await CloudController.CloudRequest<List<PlacesLog>>(Globals.ApiUrl + "PlacesLog/Nearby?latitude=" + location.Latitude.ToString(CultureInfo.InvariantCulture) +
                "&longitude=" + location.Longitude.ToString(CultureInfo.InvariantCulture) +
                "&radius=" + metersRadius.ToString() +
                "&search=" + Uri.EscapeDataString(searchText ?? ""), HttpMethod.Get, null);
        }
    }
}
