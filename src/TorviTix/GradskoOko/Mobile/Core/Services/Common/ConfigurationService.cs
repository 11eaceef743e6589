/*
 * Serves two kinds of setting. Fixed build values come from a JSON resource embedded in the
 * assembly, parsed once in the constructor into a private Settings object. Tenant and user values
 * are stored in preferences through IXamarinEssentialsService, each under its property name with a
 * default for when nothing is stored. Version and DevicePlatform are read from the platform on
 * each access.
 */
using System.IO;
using Newtonsoft.Json;
using TorviTix.GradskoOko.Mobile.Core.Interfaces;
using TorviTix.GradskoOko.Mobile.Core.Interfaces.Wrapper;
using TorviTix.GradskoOko.Mobile.Core.Models.Api;
using TorviTix.GradskoOko.Mobile.Core.Models.Enum;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace TorviTix.GradskoOko.Mobile.Core.Services.Common
{
    /// <summary>
    /// Build settings come from the embedded Resources/AppSettings.json; tenant and user values
    /// are kept in preferences, so they outlive a restart and go with a deactivation.
    /// </summary>
    public class ConfigurationService : IConfigurationService
    {
        private readonly IXamarinEssentialsService _preferences;
        private readonly Settings _settings;

        public ConfigurationService(IXamarinEssentialsService xamarinEssentialsService)
        {
            _preferences = xamarinEssentialsService;

            // The resource name is the assembly namespace plus the folder path, so moving or
            // renaming AppSettings.json changes it. If no resource matches, the stream is null and
            // constructing the StreamReader throws, so the service cannot be created.
            using var stream = typeof(ConfigurationService).Assembly.GetManifestResourceStream("TorviTix.GradskoOko.Mobile.Core.Resources.AppSettings.json");
            using var reader = new StreamReader(stream);
            // Keys missing from the JSON leave their property at null or 0.
            _settings = JsonConvert.DeserializeObject<Settings>(reader.ReadToEnd());
        }

        public string ApiAddress => _settings.ApiAddress;
        public int SubsystemId => _settings.SubsystemId;
        /// <summary>
        /// The cast is not checked: 3 gives PlavoOko, while a number outside 1 to 3 gives an
        /// unnamed enum value.
        /// </summary>
        public Subsystem Subsystem => (Subsystem)_settings.SubsystemId;
        public string Version => AppInfo.VersionString;
        /// <summary>
        /// Every platform other than iOS counts as Android.
        /// </summary>
        public ClientDevice DevicePlatform => Device.RuntimePlatform == Device.iOS ? ClientDevice.iOS : ClientDevice.Android;
        public int ClassificationPermitId => _settings.ClassificationPermitId;
        public int AutoForwardingPermitId => _settings.AutoForwardingPermitId;
        public int CaseStatusPermitId => _settings.CaseStatusPermitId;

        public int TenantId
        {
            // The preference key is the property name, so renaming the property makes earlier
            // stored values unreachable.
            get => _preferences.GetPreference(nameof(TenantId), 0);
            set => _preferences.SetPreference(nameof(TenantId), value);
        }

        public string TenantName
        {
            // The null default resolves to the string overload, the only one that accepts null; a
            // stored null reads back as null.
            get => _preferences.GetPreference(nameof(TenantName), null);
            set => _preferences.SetPreference(nameof(TenantName), value);
        }

        public double TenantLat
        {
            // The 0d literal selects the double overload; a plain 0 would call the int overload
            // and read the key as an int.
            get => _preferences.GetPreference(nameof(TenantLat), 0d);
            set => _preferences.SetPreference(nameof(TenantLat), value);
        }

        public double TenantLon
        {
            get => _preferences.GetPreference(nameof(TenantLon), 0d);
            set => _preferences.SetPreference(nameof(TenantLon), value);
        }

        public string ReportSubject
        {
            get => _preferences.GetPreference(nameof(ReportSubject), null);
            set => _preferences.SetPreference(nameof(ReportSubject), value);
        }

        public string ReportDescription
        {
            get => _preferences.GetPreference(nameof(ReportDescription), null);
            set => _preferences.SetPreference(nameof(ReportDescription), value);
        }

        public string Link
        {
            get => _preferences.GetPreference(nameof(Link), null);
            set => _preferences.SetPreference(nameof(Link), value);
        }

        public string LinkDescription
        {
            get => _preferences.GetPreference(nameof(LinkDescription), null);
            set => _preferences.SetPreference(nameof(LinkDescription), value);
        }

        public int UserId
        {
            get => _preferences.GetPreference(nameof(UserId), 0);
            set => _preferences.SetPreference(nameof(UserId), value);
        }

        public bool HasClassificationPermit
        {
            get => _preferences.GetPreference(nameof(HasClassificationPermit), false);
            set => _preferences.SetPreference(nameof(HasClassificationPermit), value);
        }

        public bool HasAutoForwardingPermit
        {
            get => _preferences.GetPreference(nameof(HasAutoForwardingPermit), false);
            set => _preferences.SetPreference(nameof(HasAutoForwardingPermit), value);
        }

        public bool HasCaseStatusPermit
        {
            get => _preferences.GetPreference(nameof(HasCaseStatusPermit), false);
            set => _preferences.SetPreference(nameof(HasCaseStatusPermit), value);
        }

        /// <summary>
        /// Newtonsoft fills these by name from the JSON; a property with no matching key stays at
        /// its default.
        /// </summary>
        private class Settings
        {
            public string ApiAddress { get; set; }
            public int SubsystemId { get; set; }
            public int ClassificationPermitId { get; set; }
            public int AutoForwardingPermitId { get; set; }
            public int CaseStatusPermitId { get; set; }
        }
    }
}
