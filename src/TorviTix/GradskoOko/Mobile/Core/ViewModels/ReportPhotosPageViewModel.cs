/*
 * Collects the photos for a report as the first wizard step. The Report is created in Initialize
 * or replaced by one that arrives in the navigation parameters. Photo file paths are added from
 * the camera or the gallery and removed by path. Adding a photo turns IsNextStepEnabled on,
 * removing the last one turns it off, and NextStepCommand observes that flag. Next opens the
 * location page or goes straight to details, depending on a preference, and OnNavigatedFrom passes
 * the Report along.
 */
using TorviTix.GradskoOko.Mobile.Core.Extensions;
using TorviTix.GradskoOko.Mobile.Core.Factories;
using TorviTix.GradskoOko.Mobile.Core.Interfaces;
using TorviTix.GradskoOko.Mobile.Core.Interfaces.VM;
using TorviTix.GradskoOko.Mobile.Core.Models.UI;
using TorviTix.GradskoOko.Mobile.Core.Models.Enum;
using Prism.Commands;
using Prism.Navigation;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.CommunityToolkit.ObjectModel;
using Strings = TorviTix.GradskoOko.Mobile.Core.Strings;

namespace TorviTix.GradskoOko.Mobile.Core.ViewModels
{
    public class ReportPhotosPageViewModel : ViewModelBase
    {
        #region Fields
        private readonly IReportPhotosPageVMService _reportPhotosPageVMService;
        private bool _isNextStepEnabled;
        private Report _report;
        private readonly IPreferencesService _preferencesService;
        #endregion

        #region Constructors
        public ReportPhotosPageViewModel(INavigationService navigationService, IDeviceSizesService deviceSizesService, IReportPhotosPageVMService reportPhotosPageVMService, IPreferencesService preferencesService, IConfigurationService configurationService) : base(navigationService, deviceSizesService, configurationService)
        {
            _reportPhotosPageVMService = reportPhotosPageVMService;
            _preferencesService = preferencesService;
            Title = "Report activity page";

            TakePhotoCommand = CommandFactory.Create(TakePhoto);
            PickPhotoCommand = CommandFactory.Create(PickPhoto);
            RemovePhotoCommand = CommandFactory.Create<string>(RemovePhoto);
            CloseReportCommand = CommandFactory.Create(CloseReport);
            // ObservesCanExecute ties the command to IsNextStepEnabled, so the button follows
            // photo adds and removals without a manual refresh.
            NextStepCommand = DelegateCommandFactory.Create(NextStep).ObservesCanExecute(() => IsNextStepEnabled);
        }
        #endregion

        #region Properties

        public bool IsNextStepEnabled
        {
            get { return _isNextStepEnabled; }
            set { SetProperty(ref _isNextStepEnabled, value); }
        }

        public Report Report
        {
            get { return _report; }
            set { SetProperty(ref _report, value); }
        }

        public IAsyncCommand TakePhotoCommand { get; set; }
        public IAsyncCommand PickPhotoCommand { get; set; }
        public ICommand RemovePhotoCommand { get; set; }
        public IAsyncCommand CloseReportCommand { get; set; }
        public DelegateCommand NextStepCommand { get; set; }

        #endregion

        #region Methods

        public async Task TakePhoto()
        {
            await AddPhoto(MediaOption.Camera);
        }

        public async Task PickPhoto()
        {
            await AddPhoto(MediaOption.Gallery);
        }

        /// <summary>
        /// When IsLocateRequired is false, the location step is skipped and the wizard goes
        /// straight to details.
        /// </summary>
        public string NextStepPage => _preferencesService.IsLocateRequired ? "ReportLocationPage" : "ReportDetailsPage";

        public override void Initialize(INavigationParameters parameters)
        {
            base.Initialize(parameters);
            // Starts with an empty Report; OnNavigatedTo replaces it when a Report comes back in
            // the parameters.
            Report = new Report();
        }

        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);

            if (parameters.TryGetValue("Report", out Report report))
            {
                Report = report;
            }

            // Only a missing Report with no earlier one causes the error toast; a missing
            // parameter alone keeps the Report from Initialize.
            if (Report == null)
            {
                DisplayToastSafe(GenericErrorMessage);
            }
        }

        public override void OnNavigatedFrom(INavigationParameters parameters)
        {
            parameters.Add("Report", Report);
            base.OnNavigatedFrom(parameters);
        }

        public void RemovePhoto(string photo)
        {
            ExecuteIfNotBusy(() => {
                // Remove returns false when the path is not in the list, for example on a second
                // tap after removal; then a toast is shown and nothing changes.
                if (!Report.Photos.Remove(photo))
                {
                    DisplayToastSafe(Strings.StringDictionary["problem_se_pojavio"]);
                    return;
                }

                // Only going down to zero photos disables Next, so removing one of three photos
                // leaves it enabled.
                if (Report.Photos.Count == 0)
                {
                    IsNextStepEnabled = false;
                }
            }, "RemovePhoto");
        }

        public void NextStep()
        {
            // The navigation task is not awaited here; it is handed to FireAndForgetSafeAsync so
            // the synchronous command can return.
            NavigationService.NavigateAsync(NextStepPage).FireAndForgetSafeAsync();
        }

        public async Task CloseReport()
        {
            await NavigationService.GoBackAsync().ConfigureAwait(false);
        }

        private async Task AddPhoto(MediaOption mediaOption)
        {
            await ExecuteIfNotBusy(async () =>
            {
                // The service decides from the current photo list whether another photo may be
                // added; if it refuses, its message is shown and no picker opens.
                BaseResponse photoResponse = _reportPhotosPageVMService.CanAddNewPhoto(Report.Photos);

                if (!photoResponse.IsSuccess)
                {
                    DisplayToastSafe(photoResponse.ErrorMessage);
                    return;
                }

                ServiceResponse<PhotoModel> photoModelResponse = await _reportPhotosPageVMService.ProvidePhoto(mediaOption);

                // A cancelled camera or gallery returns silently, with no toast.
                if (photoModelResponse.IsCanceled) return;

                if (!photoModelResponse.IsSuccess)
                {
                    DisplayToastSafe(photoModelResponse.ErrorMessage);
                    return;
                }

                // Only the photo's file path is stored in the Report, and RemovePhoto matches on
                // that same string.
                Report.Photos.Add(photoModelResponse.Data.FilePath);

                // After an add the count is at least one, so this always enables Next.
                if (Report.Photos.Count > 0)
                    IsNextStepEnabled = true;
            }, "AddPhoto");
        }
        #endregion
    }
}
