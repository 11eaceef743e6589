/*
 * Outcome of a device location request. Each factory sets a Permission value and fills only the
 * fields that case needs. Only Granted carries a Location, and only Errored carries the exception
 * and the Xamarin.Essentials PermissionStatus; in the other results those fields stay null or at
 * their defaults.
 */
using System;
using TorviTix.GradskoOko.Mobile.Core.Models.Enum;
using Xamarin.Essentials;

namespace TorviTix.GradskoOko.Mobile.Core.Models.UI {
    public class LocationResponse {
        public static LocationResponse Granted(Location location) {
            return new LocationResponse
            {
                Location = location,
                Permission = Permission.AccessGranted
            };
        }

        public static LocationResponse Denied() {
            return new LocationResponse
            {
                Permission = Permission.AccessDenied
            };
        }

        public static LocationResponse Disabled() {
            return new LocationResponse
            {
                Permission = Permission.AccessDisabled
            };
        }

        public static LocationResponse Errored(Exception ex, PermissionStatus permissionStatus) {
            return new LocationResponse
            {
                Exception = ex,
                Permission = Permission.AccessErrored,
                PermissionStatus = permissionStatus
            };
        }

        /// <summary>
        /// The Xamarin.Essentials Location type, not the API Location model.
        /// </summary>
        public Location Location { get; set; }
        public Permission Permission { get; set; }
        public Exception Exception { get; set; }
        public PermissionStatus PermissionStatus { get; set; }
    }
}
