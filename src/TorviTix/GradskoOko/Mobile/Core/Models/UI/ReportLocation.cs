/*
 * Editable address for a report, built from a device position and a reverse-geocoded placemark.
 * Address joins street and house number on read and splits them on write; the plain
 * auto-properties raise no change notifications.
 */
using Prism.Mvvm;
using System.Linq;
using Xamarin.Essentials;

namespace TorviTix.GradskoOko.Mobile.Core.Models.UI {
    public class ReportLocation : BindableBase {
        public Location Location { get; set; }
        public string Street { get; set; } = string.Empty;
        public string HouseNumber { get; set; } = string.Empty;
        public string City { get; set; } = string.Empty;
        public string ZipCode { get; set; } = string.Empty;
        public string Address { get {
                // Returns empty when either part is missing, so a street without a number shows
                // nothing.
                if (string.IsNullOrEmpty(Street) || string.IsNullOrEmpty(HouseNumber)) {
                    return "";
                }

                return Street + " " + HouseNumber;
            } set {
                // Takes the last space-separated word as the house number: "Main Street 12" gives
                // Street "Main Street" and HouseNumber "12"; a value with no space goes wholly
                // into HouseNumber, leaving Street empty.
                var items = value.Split(" ");
                Street = string.Join(" ", items, 0, items.Length - 1);
                HouseNumber = items.Last();
            }
        }

        /// <summary>
        /// A null placemark leaves every address part null, not empty.
        /// </summary>
        public static ReportLocation ToUiModel(Location location, Placemark placemark) {
            return new ReportLocation {
                Location = location,
                Street = placemark?.Thoroughfare,
                HouseNumber = placemark?.SubThoroughfare,
                City = placemark?.Locality,
                ZipCode = placemark?.PostalCode,
            };
        }
    }
}
