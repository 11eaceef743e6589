/*
 * Keeps a username and password in platform SecureStorage and a HasCredentials flag in the
 * preferences service in step with them. SetCredentials writes both values and sets the flag only
 * if both writes succeed. Clear wipes secure storage and resets the flag. The private readers and
 * writers catch and report their own exceptions and return null or false instead of throwing.
 */
using System.Threading.Tasks;
using TorviTix.GradskoOko.Mobile.Core.Extensions;
using TorviTix.GradskoOko.Mobile.Core.Interfaces;
using Xamarin.Essentials;

namespace TorviTix.GradskoOko.Mobile.Core.Services.Common
{
    public class CredentialsService : ICredentialsService
    {
        private readonly IPreferencesService _preferences;

        #region Credentials KeyValueStorage keys
        private const string Username = "UsernameStorageKey";
        private const string Password = "PasswordStorageKey";
        #endregion Credentials KeyValueStorage keys

        public CredentialsService(IPreferencesService preferencesService)
        {
            _preferences = preferencesService;
        }

        /// <summary>
        /// Null or empty input returns false without touching storage or the flag.
        /// </summary>
        public async Task<bool> SetCredentials(string username, string password)
        {
            if (string.IsNullOrEmpty(username) || string.IsNullOrEmpty(password))
            {
                return false;
            }

            bool userSaved = await SetUsername(username);
            bool passSaved = await SetPassword(password);

            if (userSaved && passSaved)
            {
                _preferences.HasCredentials = true;
                
                return true;
            }

            // A partial write is undone by removing every SecureStorage entry, not only these two
            // keys, so storage matches the flag that was left unset.
            SecureStorage.RemoveAll();
            
            return false;
        }

        /// <summary>
        /// Either element is null when its read failed or nothing was stored. HasCredentials reads
        /// the preference flag and does not depend on these reads succeeding.
        /// </summary>
        public async Task<(string username, string password)> GetCredentials()
        {
            string username = await GetUsername();
            string password = await GetPassword();

            return (username, password);
        }

        private async Task<string> GetUsername()
        {
            try
            {
                return await SecureStorage.GetAsync(Username);
            }
            catch (System.Exception ex)
            {
                ex.Report(typeof(CredentialsService));
                
                return null;
            }
        }

        /// <summary>
        /// Returns false instead of throwing, so SetCredentials can combine both results.
        /// </summary>
        private async Task<bool> SetUsername(string value)
        {
            try
            {
                await SecureStorage.SetAsync(Username, value);
                
                return true;
            }
            catch (System.Exception ex)
            {
                ex.Report(typeof(CredentialsService));

                return false;
            }
        }

        private async Task<string> GetPassword()
        {
            try
            {
                return await SecureStorage.GetAsync(Password);
            }
            catch (System.Exception ex)
            {
                ex.Report(typeof(CredentialsService));

                return null;
            }
        }

        private async Task<bool> SetPassword(string value)
        {
            try
            {
                await SecureStorage.SetAsync(Password, value);

                return true;
            }
            catch (System.Exception ex)
            {
                ex.Report(typeof(CredentialsService));
                
                return false;
            }
        }

        /// <summary>
        /// RemoveAll also drops any other SecureStorage entries the app holds.
        /// </summary>
        public void Clear()
        {
            SecureStorage.RemoveAll();

            _preferences.HasCredentials = false;
        }

        public bool HasCredentials() => _preferences.HasCredentials;
    }
}
