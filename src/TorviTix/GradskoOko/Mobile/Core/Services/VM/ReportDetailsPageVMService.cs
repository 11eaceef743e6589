/*
 * Backs a report-details page: it loads groups, tenant objects and a group's classifications from
 * the API as UI models, checks entered details, and submits a report. Submission runs in a fixed
 * order: create the case, upload its photos against the returned case id, then, only if
 * auto-forwarding was asked for and the upload succeeded, assign the case. One cancellation token
 * source, made in the constructor, supplies the token for every API and logging call. Failures
 * become failed responses carrying the API's error message or, when that is null, a localized
 * fallback; the object fetch always uses its fallback.
 */
namespace TorviTix.GradskoOko.Mobile.Core.Services.VM
{
    using Interfaces;
    using Interfaces.Infrastructure;
    using Interfaces.VM;
    using Models.Api;
    using Models.UI;
    using Newtonsoft.Json;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading;
    using System.Threading.Tasks;

    public class ReportDetailsPageVMService : IReportDetailsPageVMService
    {
        private readonly IGradskoOkoApi _gradskoOkoApi;
        private readonly IConfigurationService _configurationService;
        private readonly IImageManipulationService _imageManipulationService;
        private readonly IErrorLoggerService _errorLoggerService;
        /// <summary>
        /// Created once per service instance and shared by every call below.
        /// </summary>
        private CancellationTokenSource _ct;
        
        /// <summary>
        /// Expression-bodied, so each text is looked up in the string dictionary on every access
        /// rather than stored.
        /// </summary>
        private static string InternetErrorMessage => Strings.StringDictionary["no_internet"];
        private static string GroupFetchErrorMessage => Strings.StringDictionary["nije_moguce_dohvatiti_grupe"];
        private static string ClassificationFetchErrorMessage => Strings.StringDictionary["nije_moguce_dohvatiti_klasifikacije"];
        private static string ObjectFetchErrorMessage => Strings.StringDictionary["nije_moguce_dohvatiti_objekte"];
        private static string NewCaseErrorMessage => Strings.StringDictionary["evidentiranje_nije_uspjelo"];
        private static string UploadImagesErrorMessage => Strings.StringDictionary["uploading_images_error"];
        /// <summary>
        /// Shares its key with NewCaseErrorMessage, so a failed assignment shows the same text as a
        /// failed case creation.
        /// </summary>
        private static string AssignReportErrorMessage => Strings.StringDictionary["evidentiranje_nije_uspjelo"];

        public ReportDetailsPageVMService(IGradskoOkoApi gradskoOkoApi, IConfigurationService configurationService, IImageManipulationService imageManipulationService, IErrorLoggerService errorLoggerService)
        {
            _gradskoOkoApi = gradskoOkoApi;
            _configurationService = configurationService;
            _imageManipulationService = imageManipulationService;
            _errorLoggerService = errorLoggerService;
            _ct = new CancellationTokenSource();
        }

        public async Task<ServiceResponse<GroupModel[]>> FetchGroups()
        {
            var groupApiResponse = await _gradskoOkoApi.GroupList(_ct.Token);

            if (!groupApiResponse.IsSuccess)
                return ServiceResponse<GroupModel[]>.CreateFailed(groupApiResponse.ErrorMessage ?? GroupFetchErrorMessage);

            // Each API item is converted by GroupModel.ToUiModel; the array keeps the API's order.
            return ServiceResponse<GroupModel[]>.CreateSuccess(groupApiResponse.Data.Select(GroupModel.ToUiModel).ToArray());
        }
        
        public async Task<ServiceResponse<ObjectModel[]>> FetchTenantObjects()
        {
            var objectApiResponse = await _gradskoOkoApi.ObjectList(_ct.Token);

            if (!objectApiResponse.IsSuccess)
                return ServiceResponse<ObjectModel[]>.CreateFailed(ObjectFetchErrorMessage);

            return ServiceResponse<ObjectModel[]>.CreateSuccess(objectApiResponse.Data.Select(ObjectModel.ToUiModel).ToArray());
        }

        public async Task<ServiceResponse<ClassificationModel[]>> FetchClassificationsByGroupId(int groupId)
        {
            // The group id is passed straight to the API, so the result holds the classifications
            // for that group only.
            var classificationApiResponse = await _gradskoOkoApi.ClassificationList(groupId, _ct.Token);

            if (!classificationApiResponse.IsSuccess)
                return ServiceResponse<ClassificationModel[]>.CreateFailed(classificationApiResponse.ErrorMessage ?? ClassificationFetchErrorMessage);

            return ServiceResponse<ClassificationModel[]>.CreateSuccess(classificationApiResponse.Data.Select(ClassificationModel.ToUiModel).ToArray());
        }

        public BaseResponse ValidateReportDetails(ReportDetails details)
        {
            // A null details object passes validation.
            if (details == null)
                return BaseResponse.CreateSuccess();
            
            // Checks run in order and the first failure wins: with ShouldLocate false,
            // SelectedObjectId 0 and SelectedGroupId 0, only the missing-object message is
            // returned. An object is required only when the report is not being located.
            if (!details.ShouldLocate && details.SelectedObjectId == 0)
                return BaseResponse.CreateFailed(Strings.StringDictionary["objekt_nije_naveden"]);
            
            if (details.SelectedGroupId == 0) 
                return BaseResponse.CreateFailed(Strings.StringDictionary["grupa_nije_navedena"]);
            
            // Only an exact empty string fails; a null or whitespace-only subject passes, and the
            // same holds for the description.
            if (details.Subject == "")
                return BaseResponse.CreateFailed(Strings.StringDictionary["naslov_prijave_nije_naveden"]);
            
            if (details.Description == "")
                return BaseResponse.CreateFailed(Strings.StringDictionary["opis_prijave_nije_naveden"]);

            return BaseResponse.CreateSuccess();
        }

        public async Task<BaseResponse> HandleCaseCreation(Report report, bool isAutoForwarded, Action<double> progressCallback)
        {
            var reportIdApiResponse = await SendReport(report);

            // Returning here means no photos are uploaded when case creation fails.
            if (!reportIdApiResponse.IsSuccess)
                return reportIdApiResponse;
            
            var createdCaseId = reportIdApiResponse.Data;
            // Photos are attached to the id the server returned for the new case.
            var uploadPhotosResponse = await UploadPhotosToReport(report.Photos, createdCaseId, progressCallback);
            
            // A failed upload is returned before any forwarding.
            if (!isAutoForwarded || !uploadPhotosResponse.IsSuccess)
                return uploadPhotosResponse;

            // The final response is the assignment's, so a successful upload can still end as a
            // failure.
            return await AssignReport(createdCaseId);

        }

        private async Task<ServiceResponse<long>> SendReport(Report report)
        {
            var apiRequest = report.ToApiModel(_configurationService);

            var newReportApiResponse = await _gradskoOkoApi.NewCase(apiRequest, _ct.Token);

            if (!newReportApiResponse.IsSuccess)
            {
                // The UI-side report, not the mapped API request, is serialized for the error log.
                var serializedReport = JsonConvert.SerializeObject(report);
                await _errorLoggerService.LogError(newReportApiResponse.ErrorMessage, serializedReport, _ct.Token, nameof(SendReport));
                return ServiceResponse<long>.CreateFailed(newReportApiResponse.ErrorMessage ?? NewCaseErrorMessage);
            }

            return ServiceResponse<long>.CreateSuccess(newReportApiResponse.Data);
        }

        private async Task<BaseResponse> UploadPhotosToReport(IList<string> photos, long reportId, Action<double> progressCallback)
        {
            // Every photo file is read into a byte array before the upload starts, so all images
            // are held in memory together.
            var photosAsByteArray = photos.Select(photoFileName => _imageManipulationService.GetByteImage(photoFileName)).ToList();

            // The progress callback is handed to the API call unchanged.
            var newImageApiResponse = await _gradskoOkoApi.InsertImage(_configurationService.UserId,reportId, photosAsByteArray, false, progressCallback, _ct.Token);
            
            if (!newImageApiResponse.IsSuccess)
                return BaseResponse.CreateFailed(newImageApiResponse.ErrorMessage ?? UploadImagesErrorMessage);

            return BaseResponse.CreateSuccess();
        }
        
        private async Task<ServiceResponse<bool>> AssignReport(long reportId)
        {
            var assignCaseApiResponse = await _gradskoOkoApi.AssignCase(reportId, _ct.Token);
            // Data is read before the success check; assignment counts as failed unless the call
            // succeeds and returns true, e.g. a successful call with Data false still yields a
            // failed response.
            var isCaseAssigned = assignCaseApiResponse.Data;
            
            if (!assignCaseApiResponse.IsSuccess || !isCaseAssigned)
                return ServiceResponse<bool>.CreateFailed(assignCaseApiResponse.ErrorMessage ?? AssignReportErrorMessage);
            
            return ServiceResponse<bool>.CreateSuccess(isCaseAssigned);
        }
    }
}
