/*
 * Gets the device position through Xamarin.Essentials geolocation and geocoding and wraps the
 * outcome in a LocationResponse instead of throwing. The two position methods first ask for
 * when-in-use location permission, then read the sensor or convert a Plugin.Geolocator Position.
 * Permission and disabled-feature exceptions become errored responses that carry the permission
 * status seen so far. Other exceptions are also reported. The geocoding helpers do not catch
 * exceptions.
 */
using TorviTix.GradskoOko.Mobile.Core.Extensions;
using TorviTix.GradskoOko.Mobile.Core.Interfaces;
using TorviTix.GradskoOko.Mobile.Core.Interfaces.Infrastructure;
using TorviTix.GradskoOko.Mobile.Core.Models.UI;

using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

using Xamarin.Essentials;

using Plugin.Geolocator.Abstractions;

using Permissions = Xamarin.Essentials.Permissions;

namespace TorviTix.GradskoOko.Mobile.Core.Services.Common
{
    public class LocationService : ILocationService
    {
        private readonly IErrorLoggerService _errorLogger;

        /// <summary>
        /// Every current-position request uses best accuracy and gives up after five seconds.
        /// </summary>
        private readonly GeolocationRequest _geolocationRequest = new GeolocationRequest
        {
            DesiredAccuracy = GeolocationAccuracy.Best,
            Timeout = TimeSpan.FromSeconds(5)
        };

        public LocationService(IErrorLoggerService errorLogger)
        {
            _errorLogger = errorLogger;
        }

        public async Task<LocationResponse> GetCurrentLocation(CancellationToken ct)
        {
            PermissionStatus status = PermissionStatus.Unknown;
            try
            {
                await ProvidePermission<Permissions.LocationWhenInUse>();

                // The status is checked again because the result of RequestAsync is discarded. A
                // denial becomes a PermissionException, handled below with status already set.
                status = await Permissions.CheckStatusAsync<Permissions.LocationWhenInUse>();

                if (status != PermissionStatus.Granted)
                    throw new PermissionException("Location permission not granted.");

                var location = await ProvideLocation(ct);

                // A zero latitude or longitude is treated like a missing fix and reported as the
                // location feature being disabled.
                if (location == null || location.Latitude == 0 || location.Longitude == 0)
                    return LocationResponse.Errored(new FeatureNotEnabledException(), status);

                return LocationResponse.Granted(location);
            }
            catch (FeatureNotEnabledException ex)
            {
                return LocationResponse.Errored(ex, status);
            }
            catch (PermissionException ex)
            {
                return LocationResponse.Errored(ex, status);
            }
            catch (Exception ex)
            {
                ex.Report(typeof(LocationService), Strings.StringDictionary["error_occured_while_fetching_current_location"]);
                // The remote log call is not awaited, so the errored response returns without
                // waiting for it.
                _errorLogger.LogError(ex.Message, null, ct, nameof(GetCurrentLocation)).FireAndForgetSafeAsync();

                return LocationResponse.Errored(ex, status);
            }
        }

        /// <summary>
        /// status is never updated here, so errored responses from this method carry Unknown.
        /// </summary>
        public async Task<LocationResponse> GetLocationFromPosition(Position position)
        {
            PermissionStatus status = PermissionStatus.Unknown;
            try
            {
                await ProvidePermission<Permissions.LocationWhenInUse>();

                // A null position becomes an ApplicationException, which the general catch reports
                // and returns as an errored response.
                if (position == null)
                    throw new ApplicationException("Cannot provide placemark - position is null.");


                return LocationResponse.Granted(new Location(position.Latitude, position.Longitude));
            }
            catch (FeatureNotEnabledException ex)
            {
                return LocationResponse.Errored(ex, status);
            }
            catch (PermissionException ex)
            {
                return LocationResponse.Errored(ex, status);
            }
            catch (Exception ex)
            {
                ex.Report(typeof(LocationService), Strings.StringDictionary["error_occured_while_fetching_current_location"]);

                return LocationResponse.Errored(ex, status);
            }
        }

        /// <summary>
        /// Returns the first placemark, or the default value when geocoding yields none.
        /// </summary>
        public async Task<Placemark> ProvidePlacemark(Location location)
        {
            var placemarks = await Geocoding.GetPlacemarksAsync(location);

            return placemarks.FirstOrDefault();
        }

        /// <summary>
        /// Asks for the last known location and a fresh one at the same time and waits for both. If
        /// either call throws, WhenAll rethrows into the caller's catch. Otherwise a non-null fresh
        /// fix wins, and the fallback is the last known location, which may itself be null.
        /// </summary>
        private async Task<Location> ProvideLocation(CancellationToken ct)
        {
            var lastKnownLocationTask = Geolocation.GetLastKnownLocationAsync();

            var currentLocationTask = Geolocation.GetLocationAsync(_geolocationRequest, ct);

            await Task.WhenAll(lastKnownLocationTask, currentLocationTask).ConfigureAwait(false);

            if (currentLocationTask.IsCompletedSuccessfully && currentLocationTask.Result != null)
                return currentLocationTask.Result;

            return lastKnownLocationTask.Result;
        }

        /// <summary>
        /// Returns a localized prompt while when-in-use location access is not granted, and an
        /// empty string once it is.
        /// </summary>
        public async Task<string> GetRequiredPermissionMessage()
        {
            var locationStatus = await Permissions.CheckStatusAsync<Permissions.LocationWhenInUse>();
            if (locationStatus != PermissionStatus.Granted)
            {
                return Strings.StringDictionary["you_must_give_location_access"];
            }

            return string.Empty;
        }

        /// <summary>
        /// Wraps the first geocoded location as Granted. When nothing matches, that location is
        /// null.
        /// </summary>
        public async Task<LocationResponse> GetLocationFromAddress(string address)
        {
            var locations = await Geocoding.GetLocationsAsync(address);
            return LocationResponse.Granted(locations.FirstOrDefault());
        }

        /// <summary>
        /// Shows the system prompt only when the permission is not already granted. The outcome is
        /// not returned, so callers that need it check the status again.
        /// </summary>
        private async Task ProvidePermission<TPermission>() where TPermission : Permissions.BasePlatformPermission, new()
        {
            PermissionStatus status = await Permissions.CheckStatusAsync<TPermission>();

            if (status != PermissionStatus.Granted)
                await Permissions.RequestAsync<TPermission>();
        }
    }
}
