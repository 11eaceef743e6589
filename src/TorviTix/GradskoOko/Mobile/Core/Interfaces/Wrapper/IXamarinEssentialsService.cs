/*
 * Wraps the platform preference store behind typed get and set overloads so that services such as
 * ConfigurationService can be given a replacement.
 */
namespace TorviTix.GradskoOko.Mobile.Core.Interfaces.Wrapper
{
    public interface IXamarinEssentialsService
    {
        /// <summary>
        /// The overload is picked by the default's type; a null default can only match the string
        /// overload.
        /// </summary>
        bool GetPreference(string key, bool defaultValue);
        int GetPreference(string key, int defaultValue);
        double GetPreference(string key, double defaultValue);
        string GetPreference(string key, string defaultValue);
        void SetPreference(string key, bool value);
        void SetPreference(string key, int value);
        void SetPreference(string key, double value);
        void SetPreference(string key, string value);
        void ClearPreferences();
    }
}
