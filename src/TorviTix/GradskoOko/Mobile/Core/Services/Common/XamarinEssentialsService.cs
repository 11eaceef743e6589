/*
 * Forwards every typed call to Xamarin.Essentials Preferences, the app's default preference store
 * on the device.
 */
using TorviTix.GradskoOko.Mobile.Core.Interfaces.Wrapper;
using Xamarin.Essentials;

namespace TorviTix.GradskoOko.Mobile.Core.Services.Common
{
    public class XamarinEssentialsService : IXamarinEssentialsService
    {
        public bool GetPreference(string key, bool defaultValue) => Preferences.Get(key, defaultValue);
        public int GetPreference(string key, int defaultValue) => Preferences.Get(key, defaultValue);
        public double GetPreference(string key, double defaultValue) => Preferences.Get(key, defaultValue);
        public string GetPreference(string key, string defaultValue) => Preferences.Get(key, defaultValue);
        public void SetPreference(string key, bool value) => Preferences.Set(key, value);
        public void SetPreference(string key, int value) => Preferences.Set(key, value);
        public void SetPreference(string key, double value) => Preferences.Set(key, value);
        public void SetPreference(string key, string value) => Preferences.Set(key, value);
        /// <summary>
        /// Clears every key in that store, including all the tenant and user values
        /// ConfigurationService keeps there.
        /// </summary>
        public void ClearPreferences() => Preferences.Clear();
    }
}
