/*
 * Loads the current user's cases from the server, turning the filter form into API arguments and
 * mapping each item with CaseDetailsResponse.ToUiModel. The user id comes from the configuration
 * service, where login stored it, not from the filter. Any failure returns the generic problem
 * message rather than the server's text.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using TorviTix.GradskoOko.Mobile.Core.Interfaces;
using TorviTix.GradskoOko.Mobile.Core.Interfaces.Infrastructure;
using TorviTix.GradskoOko.Mobile.Core.Interfaces.VM;
using TorviTix.GradskoOko.Mobile.Core.Models.UI;

namespace TorviTix.GradskoOko.Mobile.Core.Services.VM
{
    public class SubjectListPageVMService : ISubjectListPageVMService
    {
        private readonly IGradskoOkoApi _gradskoOkoApi;
        private readonly IConfigurationService _configurationService;

        public SubjectListPageVMService(IGradskoOkoApi gradskoOkoApi, IConfigurationService configurationService)
        {
            _gradskoOkoApi = gradskoOkoApi;
            _configurationService = configurationService;
        }

        /// <summary>
        /// Id 0 means any group, classification or status; open dates reach from the first case
        /// to today.
        /// </summary>
        public async Task<ServiceResponse<CaseDetailsResponse[]>> MyCases(FilterForm filter, CancellationToken ct)
        {
            var response = await _gradskoOkoApi.MyCases(
                _configurationService.UserId,
                filter.Group?.Id ?? 0,
                filter.Classification?.Id ?? 0,
                filter.Status?.Id ?? 0,
                filter.Resolved,
                filter.StartDate ?? DateTime.SpecifyKind(DateTime.MinValue, DateTimeKind.Utc),
                filter.EndDate ?? DateTime.UtcNow,
                ct);

            if (!response.IsSuccess)
                return ServiceResponse<CaseDetailsResponse[]>.CreateFailed(Strings.StringDictionary["problem_se_pojavio"]);

            return ServiceResponse<CaseDetailsResponse[]>.CreateSuccess(response.Data.Select(CaseDetailsResponse.ToUiModel).ToArray());
        }
    }
}
