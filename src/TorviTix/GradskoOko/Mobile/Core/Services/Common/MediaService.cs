/*
 * Lets the user take a photo or pick one from the gallery through Plugin.Media's CrossMedia. The
 * result is a PhotoModel that is Disabled, Denied, or Granted with a file path. Each flow checks
 * device support, then requests the needed Xamarin.Essentials permissions one after another before
 * opening the camera or picker. GetRequiredPermissionMessage later checks the same permission sets
 * and chooses a localized explanation. Unexpected exceptions go to the error logger and end as
 * Denied.
 */
using TorviTix.GradskoOko.Mobile.Core.Interfaces;
using TorviTix.GradskoOko.Mobile.Core.Interfaces.Infrastructure;
using TorviTix.GradskoOko.Mobile.Core.Models.Enum;
using TorviTix.GradskoOko.Mobile.Core.Models.UI;

using System.Threading;
using System.Threading.Tasks;

using Plugin.Media;
using Plugin.Media.Abstractions;

using Xamarin.Essentials;

using Permissions = Xamarin.Essentials.Permissions;

namespace TorviTix.GradskoOko.Mobile.Core.Services.Common
{
    public class MediaService : IMediaService
    {
        private readonly IErrorLoggerService _errorLoggerService;
        /// <summary>
        /// Captures start on the rear camera, keep metadata and are scaled so the longer side is at
        /// most 1200 pixels. For example, 4000x3000 becomes 1200x900.
        /// </summary>
        private readonly StoreCameraMediaOptions _cameraMediaOptions = new StoreCameraMediaOptions
        {
            DefaultCamera = CameraDevice.Rear,
            SaveMetaData = true,
            PhotoSize = PhotoSize.MaxWidthHeight,
            MaxWidthHeight = 1200
        };

        /// <summary>
        /// Picked images get the same size limit and metadata setting. There is no camera choice.
        /// </summary>
        private readonly PickMediaOptions _pickMediaOptions = new PickMediaOptions()
        {
            SaveMetaData = true,
            PhotoSize = PhotoSize.MaxWidthHeight,
            MaxWidthHeight = 1200
        };

        /// <summary>
        /// Its token is passed to LogError, and nothing in this class cancels it.
        /// </summary>
        private CancellationTokenSource _ct;

        public MediaService(IErrorLoggerService errorLoggerService)
        {
            _errorLoggerService = errorLoggerService;
            _ct = new CancellationTokenSource();
        }

        public async Task<PhotoModel> TakePhoto()
        {

            try
            {
                // Missing hardware or unsupported capture returns Disabled before any permission
                // prompt.
                if (!CrossMedia.Current.IsCameraAvailable || !CrossMedia.Current.IsTakePhotoSupported)
                {
                    return PhotoModel.Disabled();
                }

                // Prompts run one at a time in this order and their outcomes are not checked. A
                // refusal is left to the plugin call, and its MediaPermissionException maps to
                // Denied.
                await ProvidePermission<Permissions.Camera>();
                await ProvidePermission<Permissions.StorageRead>();
                await ProvidePermission<Permissions.StorageWrite>();

                MediaFile mediaFile = await CrossMedia.Current.TakePhotoAsync(_cameraMediaOptions).ConfigureAwait(false);

                // A null MediaFile gives Granted with a null path, which callers must handle.
                return PhotoModel.Granted(mediaFile?.Path);
            }
            catch (MediaPermissionException)
            {
                return PhotoModel.Denied();
            }
            catch (System.Exception ex)
            {
                // The log call is awaited before Denied is returned, so the caller waits for it.
                await _errorLoggerService.LogError(ex.Message, null, _ct.Token, nameof(TakePhoto));

                return PhotoModel.Denied();
            }
        }

        public async Task<PhotoModel> PickPhoto()
        {

            try
            {
                // Only pick support is checked. Unlike TakePhoto, there is no hardware check and
                // StorageWrite is not requested.
                if (!CrossMedia.Current.IsPickPhotoSupported)
                {
                    return PhotoModel.Disabled();
                }

                await ProvidePermission<Permissions.Photos>();
                await ProvidePermission<Permissions.StorageRead>();

                MediaFile mediaFile = await CrossMedia.Current.PickPhotoAsync(_pickMediaOptions).ConfigureAwait(false);

                return PhotoModel.Granted(mediaFile?.Path);
            }
            catch (MediaPermissionException)
            {
                return PhotoModel.Denied();
            }
            catch (System.Exception ex)
            {
                await _errorLoggerService.LogError(ex.Message, null, _ct.Token, nameof(PickPhoto));

                return PhotoModel.Denied();
            }
        }

        /// <summary>
        /// Any option other than Camera or Gallery returns an empty string, the same value that
        /// means every permission is granted.
        /// </summary>
        public async Task<string> GetRequiredPermissionMessage(MediaOption mediaOption)
            => mediaOption switch
            {
                MediaOption.Camera => await ProvidePermissionMessageForCamera(),
                MediaOption.Gallery => await ProvidePermissionMessageForGallery(),
                _ => string.Empty,
            };

        private async Task ProvidePermission<TPermission>() where TPermission : Permissions.BasePlatformPermission, new()
        {
            PermissionStatus status = await Permissions.CheckStatusAsync<TPermission>();

            if (status != PermissionStatus.Granted)
                await Permissions.RequestAsync<TPermission>();
        }

        /// <summary>
        /// Starts the three status checks together and waits for all of them before reading Result.
        /// </summary>
        private async Task<string> ProvidePermissionMessageForCamera()
        {
            var cameraPermissionStatus = Permissions.CheckStatusAsync<Permissions.Camera>();
            var storageReadPermissionStatus = Permissions.CheckStatusAsync<Permissions.StorageRead>();
            var storageWritePermissionStatus = Permissions.CheckStatusAsync<Permissions.StorageWrite>();

            await Task.WhenAll(cameraPermissionStatus, storageReadPermissionStatus, storageWritePermissionStatus);

            bool allPermissionsGranted = cameraPermissionStatus.Result == PermissionStatus.Granted
                && storageReadPermissionStatus.Result == PermissionStatus.Granted
                && storageWritePermissionStatus.Result == PermissionStatus.Granted;

            bool cameraPermissionGranted = cameraPermissionStatus.Result == PermissionStatus.Granted;
            bool storageReadPermissionGranted = storageReadPermissionStatus.Result == PermissionStatus.Granted;
            bool storageWritePermissionGranted = storageWritePermissionStatus.Result == PermissionStatus.Granted;

            // If only the camera is missing, the camera prompt is shown, and if only storage read
            // is missing, the read-data prompt is shown. Any other combination, such as write
            // denied alone or two missing, gives the combined camera-and-storage message.
            return allPermissionsGranted
                ? string.Empty
                : cameraPermissionGranted is not true && storageReadPermissionGranted is true && storageWritePermissionGranted is true
                ? Strings.StringDictionary["you_must_give_camera_access"]
                : cameraPermissionGranted is true && storageReadPermissionGranted is not true && storageWritePermissionGranted is true
                ? Strings.StringDictionary["you_must_give_read_data_access"]
                : Strings.StringDictionary["app_need_camera_and_storage_rights"];
        }

        /// <summary>
        /// Mirrors the camera check with Photos in the camera slot and reuses the same keys. Photos
        /// missing alone yields the camera-access text, StorageRead missing alone yields the
        /// read-data text, and both missing yields the combined text.
        /// </summary>
        private async Task<string> ProvidePermissionMessageForGallery()
        {
            var galleryPermissionStatus = Permissions.CheckStatusAsync<Permissions.Photos>();
            var storageReadPermissionStatus = Permissions.CheckStatusAsync<Permissions.StorageRead>();

            await Task.WhenAll(galleryPermissionStatus, storageReadPermissionStatus);

            bool allPermissionsGranted = galleryPermissionStatus.Result == PermissionStatus.Granted
                && storageReadPermissionStatus.Result == PermissionStatus.Granted;

            bool galleryPermissionGranted = galleryPermissionStatus.Result == PermissionStatus.Granted;
            bool storageReadPermissionGranted = storageReadPermissionStatus.Result == PermissionStatus.Granted;

            return allPermissionsGranted
                ? string.Empty
                : galleryPermissionGranted is not true && storageReadPermissionGranted is true
                ? Strings.StringDictionary["you_must_give_camera_access"]
                : galleryPermissionGranted is true && storageReadPermissionGranted is not true
                ? Strings.StringDictionary["you_must_give_read_data_access"]
                : Strings.StringDictionary["app_need_camera_and_storage_rights"];
        }
    }
}
