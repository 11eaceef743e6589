/*
 * Asks the backend which subsystem the app belongs to. When the answer differs from the configured
 * SubsystemId, it caches an AppCheckResult telling the caller to install another app from a
 * platform-specific URL. A positive result is reused until forceCheck is passed. A lock-guarded
 * flag makes concurrent callers receive the current cached result instead of starting a second
 * request.
 */
using TorviTix.GradskoOko.Mobile.Core.Extensions;
using TorviTix.GradskoOko.Mobile.Core.Interfaces;
using TorviTix.GradskoOko.Mobile.Core.Interfaces.Infrastructure;

using TorviTix.GradskoOko.Mobile.Core.Models.Api;
using TorviTix.GradskoOko.Mobile.Core.Models.UI;

using System;
using System.Threading;
using System.Threading.Tasks;

namespace TorviTix.GradskoOko.Mobile.Core.Services.Common
{
    public class SystemCheckerService : ISystemCheckerService
    {
        /// <summary>
        /// Static, so every instance shares this lock, while the flag it guards belongs to each
        /// instance.
        /// </summary>
        private static readonly object LockObj = new object();
        private readonly IGradskoOkoApi _api;
        private readonly IConfigurationService _configurationService;

        private bool _checkInProgress;

        private AppCheckResult _appCheckResult = new AppCheckResult();

        public SystemCheckerService(IGradskoOkoApi api, IConfigurationService configurationService)
        {
            _api = api;
            _configurationService = configurationService;
        }

        public async Task<AppCheckResult> CheckAppInstallNeeded(bool forceCheck, CancellationToken ct)
        {
            if (!forceCheck && _appCheckResult.NeedAppInstall)
            {
                return _appCheckResult;
            }

            lock (LockObj)
            {
                if (_checkInProgress)
                {
                    return _appCheckResult;
                }

                _checkInProgress = true;
            }

            try
            {
                ApiResponse<SubSystemResponse> subSystemResponse = await _api.GetSubsystem(ct).ConfigureAwait(false);

                // A failed response or a matching subsystem leaves the previous result unchanged.
                if (subSystemResponse.IsSuccess
                    && subSystemResponse.Data.SubsystemId != _configurationService.SubsystemId)
                {
                    // Any platform other than Android takes the iOS entry. Item1 of the chosen
                    // tuple is used as the URL.
                    string url = _configurationService.DevicePlatform == ClientDevice.Android
                        ? subSystemResponse.Data.Android.Item1
                        : subSystemResponse.Data.iOs.Item1;

                    string message = subSystemResponse.Data.Message;
                    
                    _appCheckResult = new AppCheckResult
                    {
                        NeedAppInstall = true,
                        Message = message,
                        Url = url
                    };
                }
            }
            catch (Exception ex)
            {
                // The failure is reported and not rethrown, so the caller gets the earlier cached
                // result.
                ex.Report(typeof(SystemCheckerService), description: "App check failed");
            }
            finally
            {
                // Reset without the lock once the request completes or fails, so the next call can
                // start a new check.
                _checkInProgress = false;
            }

            return _appCheckResult;
        }
    }
}
