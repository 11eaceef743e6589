/*
 * Checks the login form and signs the user in through the server API. On success it stores the
 * user's id and three permit flags in the configuration service, then saves the email and password
 * through the credentials service. On failure nothing is stored. Each permit flag is true when the
 * server's permit id list contains the matching configured id.
 */
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using TorviTix.GradskoOko.Mobile.Core.Interfaces;
using TorviTix.GradskoOko.Mobile.Core.Interfaces.Infrastructure;
using TorviTix.GradskoOko.Mobile.Core.Interfaces.VM;
using TorviTix.GradskoOko.Mobile.Core.Models.UI;

namespace TorviTix.GradskoOko.Mobile.Core.Services.VM
{
    public class LoginPageVMService : ILoginPageVMService
    {
        private readonly IGradskoOkoApi _gradskoOkoApi;
        private readonly IConfigurationService _configurationService;
        private readonly ICredentialsService _credentialsService;

        public LoginPageVMService(IGradskoOkoApi gradskoOkoApi, IConfigurationService configurationService, ICredentialsService credentialsService)
        {
            _gradskoOkoApi = gradskoOkoApi;
            _configurationService = configurationService;
            _credentialsService = credentialsService;
        }

        /// <summary>
        /// Only presence is checked, and errors come in form order, email first. The email must
        /// contain a non-whitespace character, but the password fails only when null or empty, so a
        /// password of spaces passes.
        /// </summary>
        public (bool isValid, string errorMessage) ValidateInputs(string email, string password)
        {
            if (string.IsNullOrWhiteSpace(email))
                return (false, Strings.StringDictionary["niste_unijeli_email"]);

            if (string.IsNullOrEmpty(password))
                return (false, Strings.StringDictionary["niste_unijeli_lozinku"]);

            return (true, string.Empty);
        }

        /// <summary>
        /// A failure carries the server's text, which may be empty. On success the user's id,
        /// permits and credentials are kept.
        /// </summary>
        public async Task<BaseResponse> Login(string email, string password, CancellationToken ct)
        {
            var response = await _gradskoOkoApi.Login(email, password, ct);

            if (!response.IsSuccess)
                return BaseResponse.CreateFailed(response.ErrorMessage);

            // A missing permit list is treated as empty, so every flag becomes false instead of
            // Contains throwing on null. For example, permits {3, 5} with CaseStatusPermitId 5
            // sets only HasCaseStatusPermit if the other ids differ.
            var permits = response.Data.Permits ?? new int[0];
            _configurationService.UserId = response.Data.Id;
            _configurationService.HasClassificationPermit = permits.Contains(_configurationService.ClassificationPermitId);
            _configurationService.HasAutoForwardingPermit = permits.Contains(_configurationService.AutoForwardingPermitId);
            _configurationService.HasCaseStatusPermit = permits.Contains(_configurationService.CaseStatusPermitId);

            // Email and password are saved as given, untrimmed, and only after the configuration
            // has been updated.
            await _credentialsService.SetCredentials(email, password);

            return BaseResponse.CreateSuccess();
        }
    }
}
