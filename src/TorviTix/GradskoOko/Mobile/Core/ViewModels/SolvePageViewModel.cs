/*
 * Lets the user close a case as resolved, with an optional description and photos, and sends it
 * with upload progress. Initialize creates an empty Report and takes the case from the navigation
 * parameters. The take, pick and remove commands then change Report.Photos. SolveReport checks the
 * network first, then sends the case id, the description and the photo paths to the solve service.
 * It reports progress through UploadProgress. Only a successful upload shows the success toast and
 * navigates to HomePage/SubjectListPage.
 */
using TorviTix.GradskoOko.Mobile.Core.Extensions;
using TorviTix.GradskoOko.Mobile.Core.Interfaces;
using TorviTix.GradskoOko.Mobile.Core.Interfaces.VM;
using TorviTix.GradskoOko.Mobile.Core.Models.Api;
using TorviTix.GradskoOko.Mobile.Core.Models.Enum;
using TorviTix.GradskoOko.Mobile.Core.Models.UI;
using Prism.Commands;
using Prism.Navigation;
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.CommunityToolkit.ObjectModel;
using Xamarin.Forms;

namespace TorviTix.GradskoOko.Mobile.Core.ViewModels
{
    public class SolvePageViewModel : ViewModelBase
    {
        /// <summary>
        /// Looked up once, when the type is first used, from Strings.StringDictionary.
        /// </summary>
        protected static readonly String SuccessMessage = Strings.StringDictionary["solved_succesfuly"];

        private readonly IReportPhotosPageVMService _reportPhotosPageVMService;
        private readonly IReportSolvePageVMService _reportSolvePageVMService;
        private readonly IConfigurationService _configurationService;

        private bool _isNextStepEnabled;
        /// <summary>
        /// Holds the photo file paths gathered on this page; a new instance is made on each
        /// Initialize.
        /// </summary>
        private Report _report;
        /// <summary>
        /// Case to be closed, taken from the navigation parameters; its Id is sent with the solve
        /// request.
        /// </summary>
        private CaseDetailsResponse _case;
        private readonly IPreferencesService _preferencesService;
        private double _uploadProgress;
        private string _caseDescription;

        public Report Report
        {
            get => _report;
            set => SetProperty(ref _report, value);
        }
        public CaseDetailsResponse Case
        {
            get => _case;
            set => SetProperty(ref _case, value);
        }
        public string CaseDescription
        {
            get => _caseDescription;
            set => SetProperty(ref _caseDescription, value);
        }
        /// <summary>
        /// Bound upload fraction, fed by the progress callback in SolveReport.
        /// </summary>
        public double UploadProgress
        {
            get => _uploadProgress;
            set
            {
                // Clamps input to the range 0 to 0.99, so the setter never stores 1: -0.2 becomes
                // 0, 0.5 stays 0.5, 1.0 becomes 0.99.
                if (value < 0)
                {
                    value = 0;
                }
                else if (value >= 1)
                {
                    value = 0.99;
                }
                SetProperty(ref _uploadProgress, value);
            }
        }

        public SolvePageViewModel(INavigationService navigationService, IDeviceSizesService deviceSizesService, IReportPhotosPageVMService reportPhotosPageVMService, IReportSolvePageVMService reportSolvePageVMService, IPreferencesService preferencesService, IConfigurationService configurationService) : base(navigationService, deviceSizesService, configurationService)
        {
            _reportPhotosPageVMService = reportPhotosPageVMService;
            _reportSolvePageVMService = reportSolvePageVMService;
            _preferencesService = preferencesService;
            _configurationService = configurationService;

            Title = "Report activity page";

            TakePhotoCommand = CommandFactory.Create(TakePhoto);
            PickPhotoCommand = CommandFactory.Create(PickPhoto);
            RemovePhotoCommand = CommandFactory.Create<string>(RemovePhoto);
            CloseReportCommand = CommandFactory.Create(CloseReport);
            SolveReportCommand = CommandFactory.Create(SolveReport);
        }

        public IAsyncCommand TakePhotoCommand { get; set; }
        public IAsyncCommand PickPhotoCommand { get; set; }
        public ICommand RemovePhotoCommand { get; set; }
        public IAsyncCommand CloseReportCommand { get; set; }
        public IAsyncCommand SolveReportCommand { get; set; }
        public DelegateCommand NextStepCommand { get; set; }

        public async Task TakePhoto()
        {
            await AddPhoto(MediaOption.Camera);
        }
        public async Task PickPhoto()
        {
            await AddPhoto(MediaOption.Gallery);
        }

        public override void Initialize(INavigationParameters parameters)
        {
            base.Initialize(parameters);

            // A fresh Report gives each initialization an empty photo list.
            Report = new Report();
            // The case is looked up under the type name CaseDetailsResponse; if it is missing or
            // of another type, Case keeps its earlier value.
            if (parameters.TryGetValue(nameof(CaseDetailsResponse), out CaseDetailsResponse caseDetailsResponse))
            {
                Case = caseDetailsResponse;
            }

            // With no case to close, the user gets the generic error toast; the page itself stays
            // open.
            if (Case == null)
            {
                DisplayToastSafe(GenericErrorMessage);
            }
        }

        public override void OnNavigatedFrom(INavigationParameters parameters)
        {
            base.OnNavigatedFrom(parameters);
        }

        public async Task CloseReport()
        {
            await NavigationService.GoBackAsync().ConfigureAwait(false);
        }

        public void RemovePhoto(string photo)
        {
            ExecuteIfNotBusy(() =>
            {
                // Remove returns false when the path is not in the list, and that case shows an
                // error toast.
                var photoRemoved = Report.Photos.Remove(photo);
                if (!photoRemoved)
                {
                    DisplayToastSafe(Strings.StringDictionary["problem_se_pojavio"]);
                }
            });
        }
        private async Task AddPhoto(MediaOption mediaOption)
        {
            await ExecuteIfNotBusy(async () =>
            {
                // The capacity check runs before any camera or gallery request, so a full list
                // never opens the picker.
                var canAddNewPhoto = _reportPhotosPageVMService.CanAddNewPhoto(Report.Photos);

                if (!canAddNewPhoto.IsSuccess)
                {
                    DisplayToastSafe(canAddNewPhoto.ErrorMessage);
                    return;
                }

                var provideResult = await _reportPhotosPageVMService.ProvidePhoto(mediaOption);

                // A cancelled pick returns quietly, with no toast, unlike a failed one.
                if (provideResult.IsCanceled) return;

                if (!provideResult.IsSuccess)
                {
                    DisplayToastSafe(provideResult.ErrorMessage);
                    return;
                }

                var reportedPhoto = provideResult.Data;
                // Only the file path is kept, and that path is what gets uploaded later.
                Report.Photos.Add(reportedPhoto.FilePath);
            });

        }
        /// <summary>
        /// IsBusy is set by hand because the network check runs outside ExecuteIfNotUploading. It
        /// is reset on the offline path and once the upload attempt ends.
        /// </summary>
        private async Task SolveReport()
        {
            IsBusy = true;
            // IsOnline is read only after HandleNetworkProvision has finished updating the
            // connection state.
            await HandleNetworkProvision();
            if (!IsOnline)
            {
                DisplayOfflineToastMessage();
                IsBusy = false;
                return;
            }

            // Set inside the upload lambda, so the toast and navigation can run after IsBusy is
            // cleared.
            var isSuccessfullyUploaded = false;
            await ExecuteIfNotUploading(async () =>
            {
                // Resolved is always true here; the progress callback goes through the
                // UploadProgress setter, so it is clamped.
                var response = await _reportSolvePageVMService.SolveCase(new CloseCaseRequestDTO()
                {
                    TenantId = _configurationService.TenantId,
                    CaseId = Case.Id,
                    UserId = _configurationService.UserId,
                    Comment = CaseDescription,
                    Resolved = true,
                    Photos = Report.Photos
                }, (newProgress) => UploadProgress = newProgress);

                // A failed response shows its error message and leaves the user on the page to try
                // again.
                if (!response.IsSuccess)
                {
                    DisplayToastSafe(response.ErrorMessage);
                }
                else
                {
                    isSuccessfullyUploaded = true;
                }
            });
            IsBusy = false;

            if (isSuccessfullyUploaded)
            {
                DisplayToastSafe(SuccessMessage);
                // Reached only after a successful upload; it moves to the subject list through
                // NavigateAndResetStack.
                NavigationService.NavigateAndResetStack($"HomePage/SubjectListPage");
            }
        }
    }
}
