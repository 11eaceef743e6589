// Stand-in for Xamarin.Essentials (Geolocation, Geocoding): the GPS fix comes from GRADSKOOKO_GPS
// like an emulator's geo fix, and geocoding runs over a small address data file. Only the members
// GradskoOko calls.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;

namespace Xamarin.Essentials
{
    public enum GeolocationAccuracy
    {
        Default = 0,
        Lowest = 1,
        Low = 2,
        Medium = 3,
        High = 4,
        Best = 5
    }

    public class GeolocationRequest
    {
        public GeolocationAccuracy DesiredAccuracy { get; set; }

        public TimeSpan Timeout { get; set; }
    }

    public class Location
    {
        public Location(double latitude, double longitude)
        {
            Latitude = latitude;
            Longitude = longitude;
        }

        public double Latitude { get; set; }

        public double Longitude { get; set; }
    }

    public class Placemark
    {
        public string Thoroughfare { get; set; }

        public string SubThoroughfare { get; set; }

        public string Locality { get; set; }

        public string PostalCode { get; set; }
    }

    public static class Geolocation
    {
        private const string DefaultFix = "45.8131,15.9775";

        /// <summary>
        /// The current fix, or null while location is off.
        /// </summary>
        public static Task<Location> GetLastKnownLocationAsync() => DeviceData.Run(() =>
        {
            EnsurePermission();
            return ReadFix();
        });

        /// <summary>
        /// Answers at once with the current fix; throws FeatureNotEnabledException while location
        /// is off.
        /// </summary>
        public static Task<Location> GetLocationAsync(GeolocationRequest request, CancellationToken cancelToken)
        {
            if (cancelToken.IsCancellationRequested)
            {
                return Task.FromCanceled<Location>(cancelToken);
            }

            // The request's DesiredAccuracy and Timeout are ignored here. Xamarin.Essentials uses
            // them when it asks the device for a fix.
            return DeviceData.Run(() =>
            {
                if (request == null)
                {
                    throw new ArgumentNullException(nameof(request));
                }

                EnsurePermission();
                return ReadFix() ?? throw new FeatureNotEnabledException("Location services are not enabled on device.");
            });
        }

        private static void EnsurePermission()
        {
            if (Permissions.IsRefused(nameof(Permissions.LocationWhenInUse)))
            {
                throw new PermissionException("LocationWhenInUse permission was not granted: Denied");
            }
        }

        /// <summary>
        /// GRADSKOOKO_GPS as "lat,lon" (invariant culture); "off" gives null.
        /// </summary>
        private static Location ReadFix()
        {
            string fix = Environment.GetEnvironmentVariable("GRADSKOOKO_GPS");
            if (string.IsNullOrWhiteSpace(fix))
            {
                fix = DefaultFix;
            }

            if (string.Equals(fix.Trim(), "off", StringComparison.OrdinalIgnoreCase))
            {
                return null;
            }

            string[] parts = fix.Split(',');
            if (parts.Length != 2
                || !double.TryParse(parts[0].Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out double latitude)
                || !double.TryParse(parts[1].Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out double longitude))
            {
                throw new FormatException($"GRADSKOOKO_GPS must be \"lat,lon\" or \"off\", not \"{fix}\".");
            }

            return new Location(latitude, longitude);
        }
    }

    /// <summary>
    /// Addresses come from GRADSKOOKO_ADDRESSES (a JSON file) or the embedded addresses.json.
    /// </summary>
    public static class Geocoding
    {
        /// <summary>
        /// Matches "Street HouseNo[, [PostalCode] Locality]" case-, comma-, space- and
        /// diacritic-insensitively; no match gives an empty list.
        /// </summary>
        public static Task<IEnumerable<Location>> GetLocationsAsync(string address) => DeviceData.Run(() =>
        {
            if (address == null)
            {
                throw new ArgumentNullException(nameof(address));
            }

            string query = Normalize(address);
            return LoadAddresses()
                .Where(a => Forms(a).Contains(query))
                .Select(a => new Location(a.Latitude, a.Longitude))
                .ToList()
                .AsEnumerable();
        });

        /// <summary>
        /// The nearest known address by great-circle distance, or an empty list when none is known.
        /// </summary>
        public static Task<IEnumerable<Placemark>> GetPlacemarksAsync(Location location) => DeviceData.Run(() =>
        {
            if (location == null)
            {
                throw new ArgumentNullException(nameof(location));
            }

            // At most one placemark comes back here. The platform geocoder behind
            // Xamarin.Essentials can return several for one location.
            return LoadAddresses()
                .OrderBy(a => Distance(location.Latitude, location.Longitude, a.Latitude, a.Longitude))
                .Take(1)
                .Select(a => new Placemark
                {
                    Thoroughfare = a.Street,
                    SubThoroughfare = a.HouseNumber,
                    Locality = a.Locality,
                    PostalCode = a.PostalCode
                })
                .ToList()
                .AsEnumerable();
        });

        private static List<AddressEntry> LoadAddresses()
        {
            string path = Environment.GetEnvironmentVariable("GRADSKOOKO_ADDRESSES");
            string json;
            if (!string.IsNullOrEmpty(path))
            {
                json = File.ReadAllText(path);
            }
            else
            {
                using Stream stream = typeof(Geocoding).Assembly.GetManifestResourceStream("Xamarin.Essentials.addresses.json");
                using var reader = new StreamReader(stream);
                json = reader.ReadToEnd();
            }

            return JsonConvert.DeserializeObject<List<AddressEntry>>(json) ?? new List<AddressEntry>();
        }

        /// <summary>
        /// The normalized queries an entry answers to.
        /// </summary>
        private static string[] Forms(AddressEntry a)
        {
            string place = Normalize($"{a.Street} {a.HouseNumber}");
            string locality = Normalize(a.Locality ?? "");
            string postalCode = Normalize(a.PostalCode ?? "");
            return new[]
            {
                place,
                $"{place} {locality}",
                $"{place} {postalCode}",
                $"{place} {postalCode} {locality}"
            };
        }

        /// <summary>
        /// Lower case without diacritics, commas as spaces, single spaces.
        /// </summary>
        private static string Normalize(string text)
        {
            var folded = new StringBuilder();
            foreach (char c in text.ToLowerInvariant().Replace('đ', 'd').Replace(',', ' ').Normalize(NormalizationForm.FormD))
            {
                if (CharUnicodeInfo.GetUnicodeCategory(c) != UnicodeCategory.NonSpacingMark)
                {
                    folded.Append(c);
                }
            }

            return string.Join(" ", folded.ToString().Split((char[])null, StringSplitOptions.RemoveEmptyEntries));
        }

        /// <summary>
        /// The great-circle angle between two points, in radians.
        /// </summary>
        private static double Distance(double lat1, double lon1, double lat2, double lon2)
        {
            const double ToRadians = Math.PI / 180;
            double dLat = (lat2 - lat1) * ToRadians;
            double dLon = (lon2 - lon1) * ToRadians;
            double h = Math.Pow(Math.Sin(dLat / 2), 2)
                + Math.Cos(lat1 * ToRadians) * Math.Cos(lat2 * ToRadians) * Math.Pow(Math.Sin(dLon / 2), 2);
            return 2 * Math.Asin(Math.Min(1, Math.Sqrt(h)));
        }

        private sealed class AddressEntry
        {
            public string Street { get; set; }

            public string HouseNumber { get; set; }

            public string Locality { get; set; }

            public string PostalCode { get; set; }

            public double Latitude { get; set; }

            public double Longitude { get; set; }
        }
    }
}
