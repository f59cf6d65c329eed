using System;
using System.Globalization;
using System.Threading;
using System.Threading.Tasks;
using Common.DependencyServices;
using RalsaRo.Geometry2D;
using Xamarin.Essentials;

namespace Common.Utilities
{
    /// <summary>
    /// Follows the device's position while monitoring: each new position is raised as a minor
    /// change (moved less than <see cref="MajorChangeDistance"/> metres since the last major one)
    /// or a major change, and kept as <see cref="SavedPosition"/> (in the app settings, so it
    /// survives a restart).
    /// </summary>
    public class LocationHelper
    {
        private const string SavedLatitudeKey = "LocationHelper.SavedLatitude";
        private const string SavedLongitudeKey = "LocationHelper.SavedLongitude";
        private const double EarthRadius = 6371000;

        /// <summary>
        /// Metres the device must move for a major change.
        /// </summary>
        public const double MajorChangeDistance = 10;

        public static readonly TimeSpan PollInterval = TimeSpan.FromSeconds(2);

        private static LocationHelper s_instance;
        private CancellationTokenSource _monitoring;
        private GeoPosition _lastMajorPosition;

        public static LocationHelper Instance => s_instance ?? (s_instance = new LocationHelper());

        /// <summary>
        /// Set while the location permission is being asked for.
        /// </summary>
        public static bool IsCheckingPermission { get; set; }

        public static bool IsListening { get; private set; }

        /// <summary>
        /// The last position received; (0, 0) before any.
        /// </summary>
        public static GeoPosition SavedPosition
        {
            get
            {
                var settings = DependencyServiceFactory.AppSettings;
                return new GeoPosition(ReadDouble(settings, SavedLatitudeKey), ReadDouble(settings, SavedLongitudeKey));
            }
            private set
            {
                var settings = DependencyServiceFactory.AppSettings;
                settings.SetString(SavedLatitudeKey, value.Latitude.ToString("R", CultureInfo.InvariantCulture));
                settings.SetString(SavedLongitudeKey, value.Longitude.ToString("R", CultureInfo.InvariantCulture));
            }
        }

        /// <summary>
        /// False once the device has told that its location is switched off.
        /// </summary>
        public bool LocationEnabled { get; private set; } = true;

        public event EventHandler PermissionStatusUpdated;
        public event EventHandler<GeoPosition> MinorPositionChange;
        public event EventHandler<GeoPosition> MajorPositionChange;

        private static double ReadDouble(IAppSettings settings, string key)
        {
            return double.TryParse(settings.GetString(key, ""), NumberStyles.Float, CultureInfo.InvariantCulture, out var value) ? value : 0;
        }

        /// <summary>
        /// Asks for the location permission, tells the answer (<see cref="PermissionStatusUpdated"/>)
        /// and, when granted, follows the position until <see cref="StopMonitoring"/>.
        /// </summary>
        public void StartMonitoring()
        {
            if (IsListening)
                return;
            IsListening = true;
            _monitoring = new CancellationTokenSource();
            var token = _monitoring.Token;
            Task.Run(() => MonitorAsync(token));
        }

        public void StopMonitoring()
        {
            IsListening = false;
            _monitoring?.Cancel();
            _monitoring = null;
        }

        private async Task MonitorAsync(CancellationToken token)
        {
            bool granted;
            try
            {
                granted = await PermissionUtil.CheckPermission(Permission.Location);
            }
            catch (Exception e)
            {
                CrashReporting.ReportError(e);
                granted = false;
            }
            finally
            {
                IsCheckingPermission = false;
            }

            await ReadPositionAsync(token);
            RaiseOnMainThread(() => PermissionStatusUpdated?.Invoke(this, EventArgs.Empty));
            if (!granted)
                return;

            while (!token.IsCancellationRequested)
            {
                try
                {
                    await Task.Delay(PollInterval, token);
                }
                catch (TaskCanceledException)
                {
                    return;
                }
                bool wasEnabled = LocationEnabled;
                await ReadPositionAsync(token);
                if (wasEnabled != LocationEnabled)
                    RaiseOnMainThread(() => PermissionStatusUpdated?.Invoke(this, EventArgs.Empty));
            }
        }

        private async Task ReadPositionAsync(CancellationToken token)
        {
            Location location;
            try
            {
                location = await Geolocation.GetLocationAsync(new GeolocationRequest(GeolocationAccuracy.Best, PollInterval), token);
                LocationEnabled = true;
            }
            catch (FeatureNotEnabledException)
            {
                LocationEnabled = false;
                return;
            }
            catch (Exception e) when (!(e is OperationCanceledException))
            {
                return;
            }
            if (location == null || token.IsCancellationRequested)
                return;
            OnPosition(new GeoPosition(location.Latitude, location.Longitude));
        }

        private void OnPosition(GeoPosition position)
        {
            SavedPosition = position;
            if (_lastMajorPosition == null
                || GetDistance(_lastMajorPosition.Latitude, _lastMajorPosition.Longitude, position.Latitude, position.Longitude) >= MajorChangeDistance)
            {
                _lastMajorPosition = position;
                RaiseOnMainThread(() => MajorPositionChange?.Invoke(this, position));
            }
            else
            {
                RaiseOnMainThread(() => MinorPositionChange?.Invoke(this, position));
            }
        }

        /// <summary>
        /// The distance in metres between two positions in degrees, along the earth's surface
        /// (haversine).
        /// </summary>
        public static double GetDistance(double latitude1, double longitude1, double latitude2, double longitude2)
        {
            double dLat = ToRadians(latitude2 - latitude1);
            double dLon = ToRadians(longitude2 - longitude1);
            double a = Math.Sin(dLat / 2) * Math.Sin(dLat / 2)
                + Math.Cos(ToRadians(latitude1)) * Math.Cos(ToRadians(latitude2)) * Math.Sin(dLon / 2) * Math.Sin(dLon / 2);
            return EarthRadius * 2 * Math.Atan2(Math.Sqrt(a), Math.Sqrt(1 - a));
        }

        /// <summary>
        /// The squared distance between two screen points (pixels²); compare it with a squared limit.
        /// </summary>
        public static double GetPixelDistance(Double2 a, Double2 b)
        {
            double dx = a.X - b.X;
            double dy = a.Y - b.Y;
            return dx * dx + dy * dy;
        }

        private static void RaiseOnMainThread(Action raise)
        {
            MainThread.BeginInvokeOnMainThread(raise);
        }

        private static double ToRadians(double degrees) => degrees * Math.PI / 180;
    }
}
