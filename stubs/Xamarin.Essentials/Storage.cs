// Stand-in for Xamarin.Essentials (Preferences, SecureStorage): key-value files in the app's data
// folder. Only the members GradskoOko calls.
using System;
using System.Text;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    /// <summary>
    /// Kept in preferences.json in the data folder.
    /// </summary>
    public static class Preferences
    {
        private static readonly JsonFileStore _store = new JsonFileStore("preferences.json");

        public static void Clear() => _store.Clear();

        public static string Get(string key, string defaultValue) => _store.Get(key, defaultValue);

        public static bool Get(string key, bool defaultValue) => _store.Get(key, defaultValue);

        public static int Get(string key, int defaultValue) => _store.Get(key, defaultValue);

        public static double Get(string key, double defaultValue) => _store.Get(key, defaultValue);

        /// <summary>
        /// A null value removes the key.
        /// </summary>
        public static void Set(string key, string value) => _store.Set(key, value);

        public static void Set(string key, bool value) => _store.Set(key, value);

        public static void Set(string key, int value) => _store.Set(key, value);

        public static void Set(string key, double value) => _store.Set(key, value);
    }

    /// <summary>
    /// Kept in secure_storage.json in the data folder, each value as base64 of its UTF-8 bytes.
    /// </summary>
    public static class SecureStorage
    {
        private static readonly JsonFileStore _store = new JsonFileStore("secure_storage.json");

        /// <summary>
        /// Null when the key was never stored.
        /// </summary>
        public static Task<string> GetAsync(string key) => DeviceData.Run(() =>
        {
            string stored = _store.Get<string>(key, null);
            return stored == null ? null : Encoding.UTF8.GetString(Convert.FromBase64String(stored));
        });

        public static Task SetAsync(string key, string value) => DeviceData.Run(() =>
        {
            if (value == null)
            {
                throw new ArgumentNullException(nameof(value));
            }

            _store.Set(key, Convert.ToBase64String(Encoding.UTF8.GetBytes(value)));
            return true;
        });

        public static void RemoveAll() => _store.Clear();
    }
}
