/*
 * Sends a forgotten-password request to the server API and wraps the result in a ServiceResponse.
 * A failed call carries the API's error message, and a successful one carries the server's
 * PairBoolString. ValidateEmail trims the address the same way ChangePassword does, so the address
 * that is checked is the address that is sent.
 */
using System.Threading;
using System.Threading.Tasks;
using TorviTix.GradskoOko.Mobile.Core.Extensions;
using TorviTix.GradskoOko.Mobile.Core.Interfaces.Infrastructure;
using TorviTix.GradskoOko.Mobile.Core.Interfaces.VM;
using TorviTix.GradskoOko.Mobile.Core.Models.Api;
using TorviTix.GradskoOko.Mobile.Core.Models.UI;

namespace TorviTix.GradskoOko.Mobile.Core.Services.VM
{
    public class ForgotPasswordPageVMService : IForgotPasswordPageVMService
    {
        private readonly IGradskoOkoApi _gradskoOkoApi;

        public ForgotPasswordPageVMService(IGradskoOkoApi gradskoOkoApi)
        {
            _gradskoOkoApi = gradskoOkoApi;
        }

        public bool ValidateEmail(string email) => email.Trim().IsValidEmail();

        /// <summary>
        /// The server's pair is passed on as it came; Item1 false is left to the caller.
        /// </summary>
        public async Task<ServiceResponse<PairBoolString>> ChangePassword(int userId, string email, CancellationToken ct)
        {
            var response = await _gradskoOkoApi.RequestNewPassword(userId, email.Trim(), ct);

            if (!response.IsSuccess)
                return ServiceResponse<PairBoolString>.CreateFailed(response.ErrorMessage);

            return ServiceResponse<PairBoolString>.CreateSuccess(response.Data);
        }
    }
}
