/*
 * Serves one case page. It decides whether the status actions are allowed, and it fetches images,
 * fetches comments, posts a comment and closes a case through the server API. The configured user
 * id signs outgoing comments and closes, and it also separates the user's own comments from other
 * people's. Failed image loads, comment loads and comment saves all return the same generic
 * message. A failed close prefers the server's text from the returned pair.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using TorviTix.GradskoOko.Mobile.Core.Interfaces;
using TorviTix.GradskoOko.Mobile.Core.Interfaces.Infrastructure;
using TorviTix.GradskoOko.Mobile.Core.Interfaces.VM;
using TorviTix.GradskoOko.Mobile.Core.Models.Enum;
using TorviTix.GradskoOko.Mobile.Core.Models.UI;

namespace TorviTix.GradskoOko.Mobile.Core.Services.VM
{
    public class SubjectPageVMService : ISubjectPageVMService
    {
        /// <summary>
        /// This is a property, so the text is looked up in Strings on every read.
        /// </summary>
        private static string GenericErrorMessage => Strings.StringDictionary["problem_se_pojavio"];
        private readonly IGradskoOkoApi _gradskoOkoApi;
        private readonly IConfigurationService _configurationService;

        public SubjectPageVMService(IGradskoOkoApi gradskoOkoApi, IConfigurationService configurationService)
        {
            _gradskoOkoApi = gradskoOkoApi;
            _configurationService = configurationService;
        }

        /// <summary>
        /// Only a user with the status permit may solve or reject, and only while the case is
        /// open.
        /// </summary>
        public bool CanUpdateCaseStatus(CaseDetailsResponse subject)
            => _configurationService.HasCaseStatusPermit && subject != null
               && subject.Status != CaseStatus.Resolved && subject.Status != CaseStatus.Refused;

        public async Task<ServiceResponse<List<byte[]>>> ImageList(long caseId, CancellationToken ct)
        {
            var response = await _gradskoOkoApi.ImageList(caseId, ct);

            if (!response.IsSuccess)
                return ServiceResponse<List<byte[]>>.CreateFailed(GenericErrorMessage);

            // The byte arrays are passed on unchanged; SubjectPageViewModel turns each one into an
            // ImageSource.
            return ServiceResponse<List<byte[]>>.CreateSuccess(response.Data);
        }

        /// <summary>
        /// The user's own comments are marked as sent.
        /// </summary>
        public async Task<ServiceResponse<Comment[]>> CommentList(long caseId, CancellationToken ct)
        {
            var response = await _gradskoOkoApi.CommentList(caseId, ct);

            if (!response.IsSuccess)
                return ServiceResponse<Comment[]>.CreateFailed(GenericErrorMessage);

            // Each comment is mapped first, then its SenderType is set by comparing its UserId
            // with the current user. For user 42, a comment with UserId 42 is Sent and one with
            // UserId 7 is Received.
            var comments = response.Data.Select(Comment.ToUIModel).ToArray();
            foreach (var comment in comments)
            {
                comment.SenderType = comment.UserId == _configurationService.UserId ? CommentSenderType.Sent : CommentSenderType.Received;
            }

            return ServiceResponse<Comment[]>.CreateSuccess(comments);
        }

        public async Task<BaseResponse> SaveComment(long caseId, string comment, CancellationToken ct)
        {
            // The text is sent as given. SubjectPageViewModel.SendComment drops blank text before
            // calling here.
            var response = await _gradskoOkoApi.SaveComment(_configurationService.UserId, caseId, comment, ct);

            return response.IsSuccess ? BaseResponse.CreateSuccess() : BaseResponse.CreateFailed(GenericErrorMessage);
        }

        public async Task<BaseResponse> CloseCase(long caseId, bool resolved, CancellationToken ct)
        {
            var response = await _gradskoOkoApi.CloseCase(_configurationService.UserId, caseId, resolved, ct);

            // A transport failure and a server answer with Item1 false both count as failure. The
            // pair's Item2 is used when the pair came back and Item2 is not null; otherwise the
            // generic text is used.
            if (!response.IsSuccess || !response.Data.Item1)
                return BaseResponse.CreateFailed(response.Data?.Item2 ?? GenericErrorMessage);

            return BaseResponse.CreateSuccess();
        }
    }
}
