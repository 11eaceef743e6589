/*
 * Shows an image received under the "Image" navigation parameter, with a Back command that returns
 * to the previous page.
 */
using System.Windows.Input;
using TorviTix.GradskoOko.Mobile.Core.Extensions;
using TorviTix.GradskoOko.Mobile.Core.Interfaces;
using Prism.Navigation;
using Xamarin.CommunityToolkit.ObjectModel;
using Xamarin.Forms;

namespace TorviTix.GradskoOko.Mobile.Core.ViewModels
{
    /// <summary>
    /// ImageViewPageViewModel
    /// </summary>
    public class ImageViewPageViewModel : ViewModelBase
    {
        private ImageSource _image;
        /// <summary>
        /// Image
        /// </summary>
        public ImageSource Image
        {
            get => _image;
            set => SetProperty(ref _image, value);
        }

        /// <summary>
        /// BackCommand
        /// </summary>
        public ICommand BackCommand { get; set; }

        public ImageViewPageViewModel(INavigationService navigationService, IDeviceSizesService deviceSizesService, IConfigurationService configurationService) : base(navigationService, deviceSizesService, configurationService)
        {
            BackCommand = CommandFactory.Create(OnBack);
        }

        /// <summary>
        /// OnNavigatedTo
        /// </summary>
        /// <param name="parameters"></param>
        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);

            // Without an "Image" parameter, Image keeps its current value.
            if (parameters.TryGetValue<ImageSource>("Image", out var image))
            {
                Image = image;
            }
        }

        /// <summary>
        /// An async void method has no task for a caller to observe, so navigation failures are
        /// caught and reported here.
        /// </summary>
        private async void OnBack()
        {
            try
            {
                await NavigationService.GoBackAsync();
            }
            catch (System.Exception ex)
            {
                ex.Report(typeof(ImageViewPageViewModel), "Failed");
            }
        }
    }
}
