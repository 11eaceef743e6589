/*
 * Declares one service per page view model, each wrapping the API calls and validation that page
 * needs. Server calls answer ServiceResponse<T> or BaseResponse rather than throwing. Input checks
 * that need no server answer synchronously. The aliases make Comment and TenantResponse mean the
 * UI model types here.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading;
using System.Threading.Tasks;
using Plugin.Geolocator.Abstractions;
using TorviTix.GradskoOko.Mobile.Core.Models.Api;
using TorviTix.GradskoOko.Mobile.Core.Models.Enum;
using TorviTix.GradskoOko.Mobile.Core.Models.UI;
using Comment = TorviTix.GradskoOko.Mobile.Core.Models.UI.Comment;
using TenantResponse = TorviTix.GradskoOko.Mobile.Core.Models.UI.TenantResponse;

namespace TorviTix.GradskoOko.Mobile.Core.Interfaces.VM
{
    public interface IReportPhotosPageVMService
    {
        /// <summary>
        /// The MediaOption picks camera or gallery; the result wraps the PhotoModel with a success
        /// flag.
        /// </summary>
        Task<ServiceResponse<PhotoModel>> ProvidePhoto(MediaOption mediaOption);
        /// <summary>
        /// Checks the current photo paths and answers a BaseResponse, so a refusal can carry its
        /// message to the page.
        /// </summary>
        BaseResponse CanAddNewPhoto(ObservableCollection<string> photos);
    }

    public interface IReportLocationPageVMService
    {
        /// <summary>
        /// The option and token are required; position and addressQuery are optional and default to
        /// null.
        /// </summary>
        Task<ServiceResponse<ReportLocation>> ProvideLocation(LocationOption locationOption, CancellationToken ct, Position position = null, string addressQuery = null);
    }

    public interface IReportMapPageVMService
    {
        /// <summary>
        /// Cancellable because the borders come from the server.
        /// </summary>
        Task<ServiceResponse<Border[]>> GetBorders(CancellationToken ct);
    }

    public interface IReportDetailsPageVMService
    {
        Task<ServiceResponse<GroupModel[]>> FetchGroups();
        Task<ServiceResponse<ObjectModel[]>> FetchTenantObjects();
        Task<ServiceResponse<ClassificationModel[]>> FetchClassificationsByGroupId(int groupId);
        BaseResponse ValidateReportDetails(ReportDetails details);
        /// <summary>
        /// progressCallback takes a double, the same shape as the share-sent callback of
        /// ApiService.PostWithProgress, which runs from 0 to 1.
        /// </summary>
        Task<BaseResponse> HandleCaseCreation(Report report, bool isAutoForwarded, Action<double> progressCallback);
    }

    public interface IActivationPageVMService
    {
        Task<ServiceResponse<TenantResponse[]>> FetchTenants(CancellationToken ct);
        /// <summary>
        /// On success the tenant is persisted, so the app starts on the login page from then on.
        /// </summary>
        Task<BaseResponse> Activate(int tenantId, string activationCode, CancellationToken ct);
    }

    public interface ILoginPageVMService
    {
        (bool isValid, string errorMessage) ValidateInputs(string email, string password);
        Task<BaseResponse> Login(string email, string password, CancellationToken ct);
    }

    public interface IRegistrationPageVMService
    {
        BaseResponse ValidateRegistrationForm(RegistrationForm form);
        Task<BaseResponse> Register(RegistrationForm form, CancellationToken ct);
    }

    public interface IForgotPasswordPageVMService
    {
        bool ValidateEmail(string email);
        /// <summary>
        /// The answer is a bool and string pair instead of a plain BaseResponse.
        /// </summary>
        Task<ServiceResponse<PairBoolString>> ChangePassword(int userId, string email, CancellationToken ct);
    }

    public interface IHomePageVMService
    {
        /// <summary>
        /// Read after CheckSystemVersionAndNotifyAppDownload has run; it is a property, so it holds
        /// the last check's outcome.
        /// </summary>
        bool NeedAppInstall { get; }
        Task CheckSystemVersionAndNotifyAppDownload(bool forceCheck, CancellationToken ct);
        void PerformUserLogout();
        Task TryOpenCityLink();
    }

    public interface IFilterPageVMService
    {
        Task<ServiceResponse<GroupModel[]>> GetGroups(CancellationToken ct);
        Task<ServiceResponse<StatusModel[]>> GetStatuses(CancellationToken ct);
        Task<ServiceResponse<ClassificationModel[]>> GetClassifications(int groupId, CancellationToken ct);
        /// <summary>
        /// FilterPageVMService empties its cached lists only when force is true.
        /// </summary>
        void ClearCacheIfNeeded(bool force);
    }

    public interface IReportSolvePageVMService
    {
        /// <summary>
        /// The request's Photos list is JsonIgnore'd, so only its Images bytes reach the server.
        /// </summary>
        Task<BaseResponse> SolveCase(CloseCaseRequestDTO request, Action<double> progressCallback);
    }

    public interface ISubjectListPageVMService
    {
        Task<ServiceResponse<CaseDetailsResponse[]>> MyCases(FilterForm filter, CancellationToken ct);
    }

    public interface ISubjectPageVMService
    {
        /// <summary>
        /// Synchronous: the decision is made from the case already loaded, without a server call.
        /// </summary>
        bool CanUpdateCaseStatus(CaseDetailsResponse subject);
        /// <summary>
        /// Each list item is the bytes of one image of the case.
        /// </summary>
        Task<ServiceResponse<List<byte[]>>> ImageList(long caseId, CancellationToken ct);
        Task<ServiceResponse<Comment[]>> CommentList(long caseId, CancellationToken ct);
        Task<BaseResponse> SaveComment(long caseId, string comment, CancellationToken ct);
        /// <summary>
        /// resolved chooses between closing the case as resolved or not.
        /// </summary>
        Task<BaseResponse> CloseCase(long caseId, bool resolved, CancellationToken ct);
    }
}
