/*
 * Turns the user's chosen way of locating an issue (device position, a typed address or a point on
 * the map) into a validated report location. ProvideLocation picks the location service call, and
 * ValidateLocation turns permission problems, exceptions and empty results into failed responses
 * with localized messages. FetchLocationInfo then asks the API whether the point lies inside the
 * borders, resolves a placemark and builds the UI model. Problems come back as failed
 * ServiceResponse values carrying a user-facing message, and the caller's token is checked only
 * after all of this has finished.
 */
using TorviTix.GradskoOko.Mobile.Core.Interfaces;
using TorviTix.GradskoOko.Mobile.Core.Interfaces.Infrastructure;
using TorviTix.GradskoOko.Mobile.Core.Interfaces.VM;
using TorviTix.GradskoOko.Mobile.Core.Models.Api;
using TorviTix.GradskoOko.Mobile.Core.Models.Enum;
using TorviTix.GradskoOko.Mobile.Core.Models.UI;
using Plugin.Geolocator.Abstractions;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.CommunityToolkit.Helpers;
using Xamarin.Essentials;
using Location = Xamarin.Essentials.Location;

namespace TorviTix.GradskoOko.Mobile.Core.Services.VM
{
    public class ReportLocationPageVMService : IReportLocationPageVMService
    {
        private readonly ILocationService _locationService;
        private readonly IGradskoOkoApi _gradskoOkoApi;
        private readonly IApplicationService _applicationService;
        /// <summary>
        /// Created once in the constructor and used only for the border check, so that API call
        /// runs on this token rather than the one passed to ProvideLocation.
        /// </summary>
        private CancellationTokenSource _ct;
        /// <summary>
        /// These message properties read the string dictionary on every access rather than storing
        /// the text at construction.
        /// </summary>
        private static string GenericErrorMessage => Strings.StringDictionary["problem_se_pojavio"];
        private static string LocateYourselfMessage => Strings.StringDictionary["molimo_locirajte_svoju_lokaciju_na_karti_ili_pomocu_gps_usluge"];
        private static string LocationOutsideBordersMessage => Strings.StringDictionary["odabrana_lokacija_nije_unutar_granica"];
        private static string EnterLocationManuallyMessage => Strings.StringDictionary["molimo_rucno_upisite_svoju_adresu"];

        public ReportLocationPageVMService(ILocationService locationService,
                                           IGradskoOkoApi gradskoOkoApi,
                                           IApplicationService applicationService)
        {
            _locationService = locationService;
            _gradskoOkoApi = gradskoOkoApi;
            _applicationService = applicationService;
            _ct = new CancellationTokenSource();
        }

        public async Task<ServiceResponse<ReportLocation>> ProvideLocation(LocationOption locationOption,
                                                                            CancellationToken ct,
                                                                            Position position = null,
                                                                            string addressQuery = null)
        {
            // Only LocateMe receives the caller's token. Any other option value yields
            // LocationResponse.Disabled(), which then goes through the same validation as a real
            // lookup.
            LocationResponse locationResult = locationOption switch
            {
                LocationOption.LocateMe =>  await _locationService.GetCurrentLocation(ct),
                LocationOption.LocationFromAddress => await _locationService.GetLocationFromAddress(addressQuery),
                LocationOption.Map => await _locationService.GetLocationFromPosition(position),
                _ =>  LocationResponse.Disabled(),
            };

            var result =  await ValidateLocation(locationResult);
            // The check comes after validation, so a cancelled request still runs the border and
            // placemark lookups. Its result is then discarded by throwing
            // OperationCanceledException.
            ct.ThrowIfCancellationRequested();
            return result;
        }

        private async Task<ServiceResponse<ReportLocation>> ValidateLocation(LocationResponse locationResult) 
        {
            // Fails unless at least one of the two permission fields reports granted. A null
            // result also lands here, because both null-conditional reads give null. The service's
            // own permission message is preferred, with the generic error as the fallback.
            if (locationResult?.Permission != Permission.AccessGranted && locationResult?.PermissionStatus != PermissionStatus.Granted)
            {
                var errorMessage = await _locationService.GetRequiredPermissionMessage();

                if (!string.IsNullOrEmpty(errorMessage))
                    return ServiceResponse<ReportLocation>.CreateFailed(errorMessage);

                return ServiceResponse<ReportLocation>.CreateFailed(GenericErrorMessage);
            }
            else if (locationResult.Exception is FeatureNotEnabledException)
            {
                // Location services are switched off on the device. The settings prompt is shown,
                // but the call still returns a failure carrying the exception's message.
                _applicationService.ShowLocationSettingsPrompt();

                return ServiceResponse<ReportLocation>.CreateFailed(locationResult.Exception.Message);   
            }
            else if (locationResult.Exception != null)
            {
                return ServiceResponse<ReportLocation>.CreateFailed(locationResult.Exception.Message);
            }
            else if (locationResult.Location == null)
            {
                // The lookup raised no exception but found no coordinates, so the user is asked to
                // type the address instead.
                return ServiceResponse<ReportLocation>.CreateFailed(EnterLocationManuallyMessage);
            }

            return await FetchLocationInfo(locationResult.Location);
        }

        private async Task<ServiceResponse<ReportLocation>> FetchLocationInfo(Location location)
        {
            // The border check runs before the placemark lookup, so a point outside the borders
            // fails without any reverse geocoding.
            ApiResponse<bool> response = await _gradskoOkoApi.GetPointInPolygon(location.Latitude, location.Longitude, _ct.Token);

            if (!response.IsSuccess)
            {
                return ServiceResponse<ReportLocation>.CreateFailed(response.ErrorMessage);
            }
            else if (!response.Data)
            {
                return ServiceResponse<ReportLocation>.CreateFailed(LocationOutsideBordersMessage);
            }

            var placemark = await _locationService.ProvidePlacemark(location);
            if (placemark == null)
            {
                return ServiceResponse<ReportLocation>.CreateFailed(LocateYourselfMessage);
            }

            var uiModel = ReportLocation.ToUiModel(location, placemark);
            // A model that cannot be built is also reported as lying outside the borders.
            if (uiModel == null)
            {
                return ServiceResponse<ReportLocation>.CreateFailed(LocationOutsideBordersMessage);
            }

            return ServiceResponse<ReportLocation>.CreateSuccess(uiModel);
        }
    }
}
