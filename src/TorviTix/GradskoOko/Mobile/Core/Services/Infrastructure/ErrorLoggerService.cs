/*
 * Forwards an error report to the server's error endpoint, adding the stored user id and the
 * device platform.
 */
using System.Threading;
using System.Threading.Tasks;
using TorviTix.GradskoOko.Mobile.Core.Interfaces;
using TorviTix.GradskoOko.Mobile.Core.Interfaces.Infrastructure;

namespace TorviTix.GradskoOko.Mobile.Core.Services.Infrastructure
{
    /// <summary>
    /// Sends errors to the server's error log with the user and the device platform.
    /// </summary>
    public class ErrorLoggerService : IErrorLoggerService
    {
        private readonly IGradskoOkoApi _api;
        private readonly IConfigurationService _configurationService;

        public ErrorLoggerService(IGradskoOkoApi api, IConfigurationService configurationService)
        {
            _api = api;
            _configurationService = configurationService;
        }

        public async Task LogError(string error, string parameters, CancellationToken ct, string method)
        {
            // UserId is 0 when no user is stored, so errors logged before login go out as "0". The
            // endpoint's answer is awaited but not inspected.
            await _api.Error(error, parameters, _configurationService.UserId.ToString(), method, _configurationService.DevicePlatform, ct);
        }
    }
}
