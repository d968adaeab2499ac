// Stand-in for Plugin.Geolocator (not served by NuGet here): the position comes from env var
// CYNOTIX_GPS ("lat,lon", read at each fix); while listening PositionChanged is raised with it.
using System;
using System.Globalization;
using System.Threading;
using System.Threading.Tasks;
using Plugin.Geolocator.Abstractions;

namespace Plugin.Geolocator.Abstractions
{
    public class Position
    {
        public Position(double latitude, double longitude) { Latitude = latitude; Longitude = longitude; }

        public double Latitude { get; }
        public double Longitude { get; }
    }

    public class PositionEventArgs : EventArgs
    {
        public PositionEventArgs(Position position) { Position = position; }

        public Position Position { get; }
    }

    public class PositionErrorEventArgs : EventArgs { }

    public interface IGeolocator
    {
        bool IsListening { get; }
        Task<bool> StartListeningAsync(TimeSpan minimumTime, double minimumDistance, bool includeHeading = false);
        Task<bool> StopListeningAsync();
        event EventHandler<PositionEventArgs> PositionChanged;
        event EventHandler<PositionErrorEventArgs> PositionError;
    }
}

namespace Plugin.Geolocator
{
    public static class CrossGeolocator
    {
        public static IGeolocator Current { get; set; } = new EnvGeolocator();
    }

    public class EnvGeolocator : IGeolocator
    {
        Timer _timer;
        SynchronizationContext _context;

        public event EventHandler<PositionEventArgs> PositionChanged;
        /// <summary>
        /// Never raised in this stub, unlike Plugin.Geolocator.
        /// </summary>
        public event EventHandler<PositionErrorEventArgs> PositionError;

        public bool IsListening => _timer != null;

        // The position in CYNOTIX_GPS, or null when it is unset or not "lat,lon".
        public static Position ReadPosition()
        {
            string[] parts = (Environment.GetEnvironmentVariable("CYNOTIX_GPS") ?? "").Split(',');
            if (parts.Length == 2
                && double.TryParse(parts[0].Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out double lat)
                && double.TryParse(parts[1].Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out double lon))
                return new Position(lat, lon);
            return null;
        }

        /// <summary>
        /// minimumDistance and includeHeading are ignored, unlike Plugin.Geolocator, where fixes
        /// nearer than minimumDistance to the last one are not reported.
        /// </summary>
        public Task<bool> StartListeningAsync(TimeSpan minimumTime, double minimumDistance, bool includeHeading = false)
        {
            if (_timer == null)
            {
                // Fixes are delivered on the caller's context (the main thread), as a platform does.
                _context = SynchronizationContext.Current;
                TimeSpan period = minimumTime > TimeSpan.Zero ? minimumTime : TimeSpan.FromSeconds(1);
                _timer = new Timer(_ => Fix(), null, TimeSpan.FromMilliseconds(500), period);
            }
            return Task.FromResult(true);
        }

        public Task<bool> StopListeningAsync()
        {
            _timer?.Dispose();
            _timer = null;
            return Task.FromResult(true);
        }

        void Fix()
        {
            Position position = ReadPosition();
            if (position == null) return;
            void Raise(object state) { if (IsListening) PositionChanged?.Invoke(this, new PositionEventArgs(position)); }
            if (_context != null) _context.Post(Raise, null); else Raise(null);
        }
    }
}
