/*
 * Backs the activation page. It lists tenants from the server as UI models and sends the chosen
 * tenant and code for activation. Only after a successful activation does it persist the tenant
 * the server returns.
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
    public class ActivationPageVMService : IActivationPageVMService
    {
        private readonly IGradskoOkoApi _gradskoOkoApi;
        private readonly IPreferencesService _preferencesService;

        public ActivationPageVMService(IGradskoOkoApi gradskoOkoApi, IPreferencesService preferencesService)
        {
            _gradskoOkoApi = gradskoOkoApi;
            _preferencesService = preferencesService;
        }

        public async Task<ServiceResponse<TenantResponse[]>> FetchTenants(CancellationToken ct)
        {
            var response = await _gradskoOkoApi.GetTenants(ct);

            // A failed fetch gives a localized message in place of the server's error text.
            if (!response.IsSuccess)
                return ServiceResponse<TenantResponse[]>.CreateFailed(Strings.StringDictionary["nije_moguce_dohvatiti_gradove_molimo_pokusajte_ponovno"]);

            // Each server tenant becomes a UI model in the server's order.
            return ServiceResponse<TenantResponse[]>.CreateSuccess(response.Data.Select(TenantResponse.ToUiModel).ToArray());
        }

        /// <summary>
        /// The tenant the server answers is the one kept, so a code typed for the Id 0 entry
        /// activates the city it belongs to.
        /// </summary>
        public async Task<BaseResponse> Activate(int tenantId, string activationCode, CancellationToken ct)
        {
            var response = await _gradskoOkoApi.Activation(tenantId, activationCode, ct);

            // Nothing is persisted on failure, so the app stays unactivated.
            if (!response.IsSuccess)
                return BaseResponse.CreateFailed(Strings.StringDictionary["aktivacija_nije_uspjela"]);

            // response.Data is the tenant from the server's answer, not the tenantId that was
            // passed in.
            _preferencesService.PersistTenant(TenantResponse.ToUiModel(response.Data));

            return BaseResponse.CreateSuccess();
        }
    }
}
