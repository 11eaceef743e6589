/*
 * Loads the border data for the report map from the API and wraps it in a ServiceResponse. A
 * failed call, or a successful one that returns no array, becomes a failure carrying the API's
 * error message.
 */
using TorviTix.GradskoOko.Mobile.Core.Interfaces;
using TorviTix.GradskoOko.Mobile.Core.Interfaces.Infrastructure;
using TorviTix.GradskoOko.Mobile.Core.Interfaces.VM;
using TorviTix.GradskoOko.Mobile.Core.Models.Api;
using TorviTix.GradskoOko.Mobile.Core.Models.UI;
using System.Threading;
using System.Threading.Tasks;

namespace TorviTix.GradskoOko.Mobile.Core.Services.VM
{
    public class ReportMapPageVMService : IReportMapPageVMService
    {
        private IGradskoOkoApi _gradskoOkoApi;

        public ReportMapPageVMService(IGradskoOkoApi api)
        {
            _gradskoOkoApi = api;
        }

        public async Task<ServiceResponse<Border[]>> GetBorders(CancellationToken ct)
        {
            // ConfigureAwait(false) lets the rest of this method run off the caller's context.
            // Callers that update the UI with the result must marshal back to the UI thread
            // themselves.
            ApiResponse<Border[]> response = await _gradskoOkoApi.GetBorders(ct).ConfigureAwait(false);

            if (!response.IsSuccess || response.Data == null)
            {
                return ServiceResponse<Border[]>.CreateFailed(response.ErrorMessage);
            }

            return ServiceResponse<Border[]>.CreateSuccess(response.Data);
        }
    }
}
