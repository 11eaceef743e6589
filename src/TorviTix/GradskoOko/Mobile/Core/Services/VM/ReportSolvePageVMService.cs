/*
 * Uploads a case resolution. The image service converts each attached photo to bytes, the bytes
 * are stored on the request, and the request is sent with CloseCaseWithImage. The result is a
 * success only when the call succeeds and the server's pair has Item1 true. Otherwise the result
 * carries the pair's Item2 text, or the generic problem message.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using TorviTix.GradskoOko.Mobile.Core.Interfaces;
using TorviTix.GradskoOko.Mobile.Core.Interfaces.Infrastructure;
using TorviTix.GradskoOko.Mobile.Core.Interfaces.VM;
using TorviTix.GradskoOko.Mobile.Core.Models.Api;
using TorviTix.GradskoOko.Mobile.Core.Models.UI;

namespace TorviTix.GradskoOko.Mobile.Core.Services.VM
{
    public class ReportSolvePageVMService : IReportSolvePageVMService
    {
        private readonly IGradskoOkoApi _gradskoOkoApi;
        private readonly IImageManipulationService _imageManipulationService;

        public ReportSolvePageVMService(IGradskoOkoApi gradskoOkoApi, IImageManipulationService imageManipulationService)
        {
            _gradskoOkoApi = gradskoOkoApi;
            _imageManipulationService = imageManipulationService;
        }

        /// <summary>
        /// The photos' bytes go with the comment in one request; progress is reported as it starts
        /// and when the server has answered.
        /// </summary>
        public async Task<BaseResponse> SolveCase(CloseCaseRequestDTO request, Action<double> progressCallback)
        {
            // With no Photos, Images becomes null rather than an empty list.
            request.Images = request.Photos?.Select(_imageManipulationService.GetByteImage).ToList();
            progressCallback?.Invoke(0);

            // CancellationToken.None is passed, so this upload cannot be cancelled from here.
            var response = await _gradskoOkoApi.CloseCaseWithImage(request, CancellationToken.None);

            progressCallback?.Invoke(1);
            if (!response.IsSuccess || !response.Data.Item1)
                return BaseResponse.CreateFailed(response.Data?.Item2 ?? Strings.StringDictionary["problem_se_pojavio"]);

            return BaseResponse.CreateSuccess();
        }
    }
}
