/*
 * Declares the service contracts that the mobile core's view-model services and infrastructure
 * work against. These cover build and per-user configuration, stored flags and credentials,
 * connectivity, logging, location, photos, the app-install check, device sizes, image bytes, app
 * control and error handling. ConfigurationService implements the configuration contract: it reads
 * the fixed build values once and routes every settable tenant and user value through preferences.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using TorviTix.GradskoOko.Mobile.Core.Models.Enum;
using TorviTix.GradskoOko.Mobile.Core.Models.UI;
using Plugin.Geolocator.Abstractions;
using Xamarin.Essentials;

namespace TorviTix.GradskoOko.Mobile.Core.Interfaces
{
    /// <summary>
    /// Settings of this build and the values stored for the activated tenant and the logged-in
    /// user.
    /// </summary>
    public interface IConfigurationService
    {
        string ApiAddress { get; }
        int SubsystemId { get; }
        Subsystem Subsystem { get; }
        string Version { get; }
        Models.Api.ClientDevice DevicePlatform { get; }
        /// <summary>
        /// In ConfigurationService this reads 0 until a tenant is stored, so 0 means no activated
        /// tenant.
        /// </summary>
        int TenantId { get; set; }
        string TenantName { get; set; }
        double TenantLat { get; set; }
        double TenantLon { get; set; }
        string ReportSubject { get; set; }
        string ReportDescription { get; set; }
        string Link { get; set; }
        string LinkDescription { get; set; }
        int UserId { get; set; }
        bool HasClassificationPermit { get; set; }
        bool HasAutoForwardingPermit { get; set; }
        bool HasCaseStatusPermit { get; set; }
        /// <summary>
        /// These three ids are fixed per build, read from the embedded settings, and have no
        /// setters; the matching Has*Permit flags above are stored per user.
        /// </summary>
        int ClassificationPermitId { get; }
        int AutoForwardingPermitId { get; }
        int CaseStatusPermitId { get; }
    }

    public interface IPreferencesService
    {
        bool HasCredentials { get; set; }
        bool IsActivated { get; set; }
        bool IsLocateRequired { get; set; }
        void Clear();
        /// <summary>
        /// Stores the chosen tenant's values so they are still there after a restart.
        /// </summary>
        void PersistTenant(TenantResponse tenant);
    }

    public interface ICredentialsService
    {
        Task<bool> SetCredentials(string username, string password);
        /// <summary>
        /// Returns both parts together as a named tuple, so a caller never gets a username without
        /// its password.
        /// </summary>
        Task<(string username, string password)> GetCredentials();
        void Clear();
        bool HasCredentials();
    }

    public interface IConnectivityService
    {
        bool IsConnected();
    }

    public interface ILogService
    {
        void LogDebug(string title, IDictionary<string, string> properties = null);
        /// <summary>
        /// Unlike LogDebug, properties has no default here, so every caller must pass a dictionary
        /// or an explicit null.
        /// </summary>
        void Report(Exception ex, IDictionary<string, string> properties);
    }

    public interface ILocationService
    {
        /// <summary>
        /// Only the current-location lookup takes a cancellation token; the position and address
        /// lookups run to completion.
        /// </summary>
        Task<LocationResponse> GetCurrentLocation(CancellationToken ct);
        Task<LocationResponse> GetLocationFromPosition(Position position);
        Task<LocationResponse> GetLocationFromAddress(string address);
        Task<Placemark> ProvidePlacemark(Location location);
        Task<string> GetRequiredPermissionMessage();
    }

    public interface IMediaService
    {
        Task<PhotoModel> TakePhoto();
        Task<PhotoModel> PickPhoto();
        Task<string> GetRequiredPermissionMessage(MediaOption mediaOption);
    }

    public interface ISystemCheckerService
    {
        /// <summary>
        /// forceCheck lets a caller ask for a check even when one would otherwise be skipped.
        /// </summary>
        Task<AppCheckResult> CheckAppInstallNeeded(bool forceCheck, CancellationToken ct);
    }

    /// <summary>
    /// Sizes in device-independent units.
    /// </summary>
    public interface IDeviceSizesService
    {
        float StatusBarHeight { get; }
        float ActionBarHeight { get; }
        float BottomSafeAreaSize { get; }
    }

    public interface IImageManipulationService
    {
        /// <summary>
        /// Returns the image file at the given path as a byte array, the form
        /// CloseCaseRequestDTO.Images carries.
        /// </summary>
        byte[] GetByteImage(string path);
    }

    public interface IApplicationService
    {
        void Close();
        void ShowLocationSettingsPrompt();
    }

    /// <summary>
    /// Receives the failures of tasks started with FireAndForgetSafeAsync.
    /// </summary>
    public interface IErrorHandler
    {
        /// <summary>
        /// Takes the exception of a task that failed without anyone awaiting it.
        /// </summary>
        void HandleError(Exception ex);
    }
}
