/*
 * Gets a photo for a report from the camera or the gallery and enforces a limit of six photos per
 * report. ProvidePhoto chooses the media service call, and ValidatePhoto maps the result. A
 * missing permission gives a permission-specific or generic failure, an empty file path counts as
 * a cancellation, and anything else succeeds. CanAddNewPhoto is a separate check on the caller's
 * collection, because ProvidePhoto does not look at the limit itself.
 */
using TorviTix.GradskoOko.Mobile.Core.Interfaces;
using TorviTix.GradskoOko.Mobile.Core.Interfaces.Infrastructure;
using TorviTix.GradskoOko.Mobile.Core.Interfaces.VM;
using TorviTix.GradskoOko.Mobile.Core.Models.Enum;
using TorviTix.GradskoOko.Mobile.Core.Models.UI;
using System;
using System.Collections.ObjectModel;
using System.Threading.Tasks;

namespace TorviTix.GradskoOko.Mobile.Core.Services.VM
{
    public class ReportPhotosPageVMService : IReportPhotosPageVMService
    {
        private readonly IMediaService _mediaService;
        private static string GenericErrorMessage => Strings.StringDictionary["problem_se_pojavio"];
        private static string TakingPhotoErrorMessage => Strings.StringDictionary["problem_sa_slikanjem"];
        private static string MaxNumberOfPhotosConstraintMessage => Strings.StringDictionary["mozete_maksimalno_dodati_6_slika"];

        public ReportPhotosPageVMService(IMediaService mediaService, IGradskoOkoApi gradskoOkoApi) 
        {
            _mediaService = mediaService;
        }

        public async Task<ServiceResponse<PhotoModel>> ProvidePhoto(MediaOption mediaOption)
        {
            // An unknown option yields PhotoModel.Disabled(), which is validated like a real
            // result.
            PhotoModel mediaResult = mediaOption switch
            {
                MediaOption.Camera => await _mediaService.TakePhoto(),
                MediaOption.Gallery => await _mediaService.PickPhoto(),
                _ => PhotoModel.Disabled()
            };

            return await ValidatePhoto(mediaResult, mediaOption);
        }

        public BaseResponse CanAddNewPhoto(ObservableCollection<string> photos)
        {
            // The limit is inclusive. With 5 photos one more may be added; at 6 or more the call
            // fails with the limit message.
            if (photos.Count >= 6)
            {
                return BaseResponse.CreateFailed(MaxNumberOfPhotosConstraintMessage);
            }

            return BaseResponse.CreateSuccess();
        }

        private async Task<ServiceResponse<PhotoModel>> ValidatePhoto(PhotoModel mediaResult, MediaOption mediaOption)
        {
            // When access is not granted, the message is looked up for the specific camera or
            // gallery option, so it can name the right permission. If no message is returned, the
            // generic error is used.
            if (mediaResult?.Permission != Permission.AccessGranted)
            {
                var errorMessage = await _mediaService.GetRequiredPermissionMessage(mediaOption);

                if (!string.IsNullOrEmpty(errorMessage))
                    return ServiceResponse<PhotoModel>.CreateFailed(errorMessage);

                return ServiceResponse<PhotoModel>.CreateFailed(GenericErrorMessage);
            }
            else if (mediaResult == null)
            {
                return ServiceResponse<PhotoModel>.CreateFailed(TakingPhotoErrorMessage);
            }
            else if (string.IsNullOrWhiteSpace(mediaResult.FilePath))
            {
                // A result without a file path is treated as the user backing out and reported as
                // cancelled rather than failed, so callers can tell it apart from an error.
                return ServiceResponse<PhotoModel>.CreateCanceled("Cancelled");
            }

            return ServiceResponse<PhotoModel>.CreateSuccess(mediaResult);
        }
    }
}
