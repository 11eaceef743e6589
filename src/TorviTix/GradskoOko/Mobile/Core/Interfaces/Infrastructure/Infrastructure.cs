/*
 * Declares the contracts for talking to the server. IApiService is the generic JSON post.
 * IGradskoOkoApi lists the app's server operations, each answering with an ApiResponse wrapper.
 * IErrorLoggerService sends error reports. Every method is asynchronous and takes a
 * CancellationToken.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using TorviTix.GradskoOko.Mobile.Core.Models.Api;

namespace TorviTix.GradskoOko.Mobile.Core.Interfaces.Infrastructure
{
    /// <summary>
    /// Posts a JSON body to {API address}{serviceName}/{resource} and reads the JSON answer.
    /// </summary>
    public interface IApiService
    {
        /// <summary>
        /// TIn is the body to send and TOut is the type the answer is read into. The token is
        /// optional and defaults to none.
        /// </summary>
        Task<ApiResponse<TOut>> Post<TIn, TOut>(string serviceName, string resource, TIn input, CancellationToken ct = default);
        /// <summary>
        /// Same call as Post, plus a callback that receives progress values while the request runs.
        /// </summary>
        Task<ApiResponse<TOut>> PostWithProgress<TIn, TOut>(string serviceName, string resource, TIn input, Action<double> progress, CancellationToken ct = default);
    }

    public interface IGradskoOkoApi
    {
        Task<ApiResponse<Border[]>> GetBorders(CancellationToken ct);
        Task<ApiResponse<bool>> GetPointInPolygon(double latitude, double longitude, CancellationToken ct);
        Task<ApiResponse<User>> Login(string username, string password, CancellationToken ct);
        Task<ApiResponse<User>> GetUserDetails(int userId, CancellationToken ct);
        Task<ApiResponse<bool>> GetIsUserBlocked(int userId, CancellationToken ct);
        Task<ApiResponse<PairBoolString>> Register(string username, string password, string firstName, string lastName, string phone, CancellationToken ct);
        Task<ApiResponse<PairBoolString>> RequestNewPassword(int userId, string username, CancellationToken ct);
        Task<ApiResponse<TenantResponse[]>> GetTenants(CancellationToken ct);
        Task<ApiResponse<TenantResponse>> GetTenant(int tenantId, CancellationToken ct);
        Task<ApiResponse<SubSystemResponse>> GetSubsystem(CancellationToken ct);
        Task<ApiResponse<TenantResponse>> Activation(int tenantId, string activation, CancellationToken ct);
        Task<ApiResponse<Status[]>> GetStatuses(CancellationToken ct);
        Task<ApiResponse<int[]>> GetPermits(int userId, int permissionId, CancellationToken ct);
        /// <summary>
        /// Every filter argument is required, including both dates, so callers must pass a value
        /// for each one even when they do not filter on it.
        /// </summary>
        Task<ApiResponse<CaseDetailResponse[]>> MyCases(int userId, int groupId, int classificationId, int statusId, bool resolved, DateTime dateFrom, DateTime dateTo, CancellationToken ct);
        Task<ApiResponse<UserCaseStatus>> GetCaseStatus(int userId, CancellationToken ct);
        Task<ApiResponse<CaseDetailResponse>> GetCaseDetails(int caseId, CancellationToken ct);
        /// <summary>
        /// Two overloads create a case: this one takes each field separately, and the next takes a
        /// single request object.
        /// </summary>
        Task<ApiResponse<long>> NewCase(int userId, int classificationId, int groupId, int statusId, int typeId, string subject, string description, double latitude, double longitude, string street, string houseNo, string locality, string zipCode, ClientDevice clientDevice, CancellationToken ct);
        Task<ApiResponse<long>> NewCase(NewCaseRequestDTO payload, CancellationToken ct);
        Task<ApiResponse<bool>> AssignCase(long caseId, CancellationToken ct);
        /// <summary>
        /// Plain closing takes ids and a resolved flag; CloseCaseWithImage takes a request object
        /// instead.
        /// </summary>
        Task<ApiResponse<PairBoolString>> CloseCase(int userId, long caseId, bool resolved, CancellationToken ct);
        Task<ApiResponse<PairBoolString>> CloseCaseWithImage(CloseCaseRequestDTO payload, CancellationToken ct);
        Task<ApiResponse<ClassificationResponse[]>> ClassificationList(int groupId, CancellationToken ct);
        Task<ApiResponse<GroupResponse[]>> GroupList(CancellationToken ct);
        Task<ApiResponse<CommentResponse[]>> CommentList(long caseId, CancellationToken ct);
        Task<ApiResponse<bool>> SaveComment(int userId, long caseId, string comment, CancellationToken ct);
        /// <summary>
        /// The images go as a list of byte arrays, and a progress callback is passed along like the
        /// one in PostWithProgress.
        /// </summary>
        Task<ApiResponse<bool>> InsertImage(int userId, long caseId, List<byte[]> images, bool watermark, Action<double> progressCallback, CancellationToken ct);
        Task<ApiResponse<List<byte[]>>> ImageList(long caseId, CancellationToken ct);
        Task<ApiResponse<DocumentResponse[]>> DocumentList(long caseId, bool file, CancellationToken ct);
        Task<ApiResponse<byte[]>> ViewDocument(long documentId, CancellationToken ct);
        /// <summary>
        /// Returns the non-generic ApiResponse, unlike every other call on this interface.
        /// </summary>
        Task<ApiResponse> Error(string error, string parameters, string user, string method, ClientDevice clientDevice, CancellationToken ct);
        Task<ApiResponse<GradskoOkoObject[]>> ObjectList(CancellationToken ct);
    }

    public interface IErrorLoggerService
    {
        /// <summary>
        /// Unlike Error above, the token comes before method, so method must be passed after ct by
        /// position or by name.
        /// </summary>
        Task LogError(string error, string parameters, CancellationToken ct, string method);
    }
}
