/*
 * Exposes three boolean app flags stored as key-value preferences through
 * IXamarinEssentialsService, each reading false when never set. It also copies a tenant's settings
 * into the configuration service. PersistTenant is the step that marks the app as activated, so
 * IsActivated and IsLocateRequired change together with the tenant data.
 */
using TorviTix.GradskoOko.Mobile.Core.Interfaces;
using TorviTix.GradskoOko.Mobile.Core.Interfaces.Wrapper;

using TorviTix.GradskoOko.Mobile.Core.Models.UI;

namespace TorviTix.GradskoOko.Mobile.Core.Services.Common
{
    public class PreferenceService : IPreferencesService
    {
        #region Preferences keys
        private const string HasCredentialsKey = "HAS_CREDENTIALS";
        private const string IsActivatedKey = "IS_ACTIVATED";
        private const string IsLocateRequiredKey = "IS_LOCATE_REQUIRED";
        #endregion Preferences keys

        private readonly IXamarinEssentialsService _xamarinEssentialsService;
        private readonly IConfigurationService _configurationService;

        public PreferenceService(IXamarinEssentialsService xamarinEssentialsService, IConfigurationService configurationService)
        {
            _xamarinEssentialsService = xamarinEssentialsService;
            _configurationService = configurationService;
        }

        #region General
        /// <summary>
        /// CredentialsService sets this after saving both secrets. It records that state and does
        /// not read SecureStorage.
        /// </summary>
        public bool HasCredentials
        {
            get => _xamarinEssentialsService.GetPreference(HasCredentialsKey, false);
            set => _xamarinEssentialsService.SetPreference(HasCredentialsKey, value);
        }

        public bool IsActivated
        {
            get => _xamarinEssentialsService.GetPreference(IsActivatedKey, false);
            set => _xamarinEssentialsService.SetPreference(IsActivatedKey, value);
        }
        public bool IsLocateRequired
        {
            get => _xamarinEssentialsService.GetPreference(IsLocateRequiredKey, false);
            set => _xamarinEssentialsService.SetPreference(IsLocateRequiredKey, value);
        }
        #endregion General

        public void Clear()
        {
            _xamarinEssentialsService.ClearPreferences();
        }

        /// <summary>
        /// The tenant must be non-null, since its fields are read directly. Every configuration
        /// field is overwritten, with nulls where the response has them.
        /// </summary>
        public void PersistTenant(TenantResponse tenant)
        {
            _configurationService.TenantId = tenant.Id;
            _configurationService.TenantName = tenant.Name;

            // Missing coordinates are stored as 0, not null, so a tenant without a position ends
            // up at latitude 0, longitude 0.
            _configurationService.TenantLat = tenant.Latitude ?? 0;
            _configurationService.TenantLon = tenant.Longitude ?? 0;

            _configurationService.ReportSubject = tenant.Subject;
            _configurationService.ReportDescription = tenant.Description;

            _configurationService.Link = tenant.Link;
            _configurationService.LinkDescription = tenant.LinkDescription;

            // Set last, after all configuration values are written.
            IsActivated = true;
            IsLocateRequired = tenant.IsLocateRequired;
        }
    }
}
