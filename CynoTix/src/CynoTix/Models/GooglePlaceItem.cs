/*
 * Json.NET mapping of a place-search reply: a status string and a list of places. Each place
 * carries its name, vicinity, two id strings and a nested geometry object. The geometry's
 * latitude/longitude pair is exposed to the map layer as a Xamarin.Forms.Maps Position.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace CynoTix.Models
{
    class GooglePlaceSearchResponse
    {
        [JsonProperty("status")]
        public string Status { get; set; }

        [JsonProperty("results")]
        public List<GooglePlaceItem> Result { get; set; }
    }

    class GooglePlaceItem
    {
        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("vicinity")]
        public string Vicinity { get; set; }

        [JsonProperty("place_id")]
        public string PlaceId { get; set; }

        [JsonProperty("reference")]
        public string ReferenceId { get; set; }

        [JsonProperty("geometry")]
        public GeometryItem Location { get; set; }

        protected internal class GeometryItem
        {
            [JsonProperty("location")]
            LocationItem Location { get; set; }

            /// <summary>
            /// Built anew on every read from the deserialized coordinates; if the reply had no
            /// "location" object, Location is null and reading Position throws.
            /// </summary>
            public Xamarin.Forms.Maps.Position Position => new Xamarin.Forms.Maps.Position(Location.Latitude, Location.Longitude);

            internal class LocationItem
            {
                [JsonProperty("lat")]
                public double Latitude { get; set; }

                [JsonProperty("lng")]
                public double Longitude { get; set; }
            }
        }
    }
}
