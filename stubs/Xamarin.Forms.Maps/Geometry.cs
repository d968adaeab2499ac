// Stand-in for Xamarin.Forms.Maps Position, Distance and MapSpan (no map renderer here): the
// great-circle distance (haversine) and the spans are computed for real.
using System;

namespace Xamarin.Forms.Maps
{
    public struct Position
    {
        public Position([Parameter("Latitude")] double latitude, [Parameter("Longitude")] double longitude)
        {
            Latitude = latitude;
            Longitude = longitude;
        }

        public double Latitude { get; }
        public double Longitude { get; }

        public override string ToString() => Latitude + "," + Longitude;
    }

    public struct Distance
    {
        internal const double EarthRadiusMeters = 6371008.8;

        public Distance(double meters)
        {
            Meters = meters;
        }

        public double Meters { get; }
        public double Kilometers => Meters / 1000;

        public static Distance BetweenPositions(Position position1, Position position2)
        {
            double lat1 = ToRadians(position1.Latitude), lat2 = ToRadians(position2.Latitude);
            double dLat = lat2 - lat1;
            double dLon = ToRadians(position2.Longitude - position1.Longitude);
            double a = Math.Sin(dLat / 2) * Math.Sin(dLat / 2)
                       + Math.Cos(lat1) * Math.Cos(lat2) * Math.Sin(dLon / 2) * Math.Sin(dLon / 2);
            double c = 2 * Math.Atan2(Math.Sqrt(a), Math.Sqrt(1 - a));
            return new Distance(EarthRadiusMeters * c);
        }

        internal static double ToRadians(double degrees) => degrees * Math.PI / 180;
    }

    public class MapSpan
    {
        public MapSpan([Parameter("Center")] Position center, [Parameter("LatitudeDegrees")] double latitudeDegrees, [Parameter("LongitudeDegrees")] double longitudeDegrees)
        {
            // The degrees are kept as given here, whereas Xamarin.Forms.Maps clamps latitude to 90
            // and longitude to 180.
            Center = center;
            LatitudeDegrees = latitudeDegrees;
            LongitudeDegrees = longitudeDegrees;
        }

        public Position Center { get; }
        public double LatitudeDegrees { get; }
        public double LongitudeDegrees { get; }

        // The span whose half-height is the radius; the width widens with the latitude so the
        // same ground distance is covered east-west.
        public static MapSpan FromCenterAndRadius(Position center, Distance radius)
        {
            double latitudeDegrees = 2 * radius.Meters / Distance.EarthRadiusMeters * 180 / Math.PI;
            double cos = Math.Cos(Distance.ToRadians(center.Latitude));
            double longitudeDegrees = cos > 1e-9 ? Math.Min(360, latitudeDegrees / cos) : 360;
            return new MapSpan(center, latitudeDegrees, longitudeDegrees);
        }

        public override string ToString() => Center + " (" + LatitudeDegrees + "x" + LongitudeDegrees + " deg)";
    }
}
