/*
 * Drives the report details step: it takes a Report from the navigation parameters, fills the
 * group and object lists from the service when the page appears, and lets the user pick a group, a
 * classification and an object, each choice writing its id into Report.Details. It subscribes to
 * Details.PropertyChanged, so that a change of SelectedGroupId reloads the classifications for
 * that group and drops a chosen classification that is not in the new list. Sending checks
 * connectivity, validates the details, uploads through the service while feeding UploadProgress,
 * and on success resets the navigation stack to the status page. OnAppearing and the selection
 * setters dereference Report.Details, so a Report must be set first; OnNavigatedFrom hands the
 * same Report on to the next page.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using TorviTix.GradskoOko.Mobile.Core.Extensions;
using TorviTix.GradskoOko.Mobile.Core.Interfaces;
using TorviTix.GradskoOko.Mobile.Core.Interfaces.VM;
using TorviTix.GradskoOko.Mobile.Core.Models;
using TorviTix.GradskoOko.Mobile.Core.Models.UI;
using Prism.Navigation;
using Xamarin.CommunityToolkit.ObjectModel;
using Xamarin.Essentials;
using static TorviTix.GradskoOko.Mobile.Core.Strings;

namespace TorviTix.GradskoOko.Mobile.Core.ViewModels
{
    public class ReportDetailsPageViewModel : ViewModelBase
    {
        private readonly IConfigurationService _configurationService;
        private readonly IReportDetailsPageVMService _reportDetailsPageVMService;
        private readonly IPreferencesService _preferencesService;

        private Report _report;
        private string _tenantSubject;
        private string _tenantDescription;
        /// <summary>
        /// Holds the clamped upload fraction that the view shows; only the UploadProgress setter
        /// writes it.
        /// </summary>
        private double _uploadProgress;
        private GroupModel _selectedGroup;
        private ClassificationModel _selectedClassification;
        private ObjectModel _selectedObject;
        private bool _isAutoForwarded;

        /// <summary>
        /// These start as the picker prompts; the classification title switches to a loading text
        /// while a fetch runs.
        /// </summary>
        private string _groupTitle = ChooseGroupMessage;
        private string _classificationTitle = ChooseClassificationMessage;
        private string _objectTitle = ChooseObjectMessage;

        /// <summary>
        /// Expression-bodied, so each access reads StringDictionary again, while the title field
        /// initializers above read these once when the view model is built.
        /// </summary>
        private static string LoadingClassificationsMessage => StringDictionary["loading_classification"];
        private static string ChooseGroupMessage => StringDictionary["odaberite_grupu"];
        private static string ChooseClassificationMessage => StringDictionary["odaberi_klasifikaciju"];
        private static string ChooseObjectMessage => StringDictionary["odaberite_objekt"];

        public Report Report
        {
            get => _report;
            set
            {
                // Unhook the old Details before swapping, so a replaced report no longer triggers
                // classification loads for this page. The same report set again keeps its handler.
                if (_report != null && _report != value && _report.Details != null)
                {
                    _report.Details.PropertyChanged -= Details_PropertyChanged;
                }

                // Hooking happens in the change callback, next to the unhook above, so the page's
                // handler is attached only to the Details of the report it currently holds.
                SetProperty(ref _report, value, () =>
                {
                    if (value != null && value.Details != null)
                    {
                        value.Details.PropertyChanged += Details_PropertyChanged;
                    }
                });
            }
        }

        public string TenantSubject
        {
            get => _tenantSubject;
            set => SetProperty(ref _tenantSubject, value);
        }

        public string TenantDescription
        {
            get => _tenantDescription;
            set => SetProperty(ref _tenantDescription, value);
        }

        public string GroupTitle
        {
            get => _groupTitle;
            set => SetProperty(ref _groupTitle, value);
        }

        public string ClassificationTitle
        {
            get => _classificationTitle;
            set => SetProperty(ref _classificationTitle, value);
        }

        public string ObjectTitle
        {
            get => _objectTitle;
            set => SetProperty(ref _objectTitle, value);
        }

        public bool IsAutoForwarded
        {
            get => _isAutoForwarded;
            set => SetProperty(ref _isAutoForwarded, value);
        }

        public GroupModel SelectedGroup
        {
            get => _selectedGroup;
            set
            {
                // A null or non-positive id is ignored, so a FirstOrDefault that finds no match
                // leaves the previous selection and its id in Details unchanged.
                if (value == null || value.Id <= 0)
                {
                    return;
                }

                SetProperty(ref _selectedGroup, value);
                // Writing SelectedGroupId into Details is the change that Details_PropertyChanged
                // listens for, which leads to a classification reload for this group.
                Report.Details.SelectedGroupId = _selectedGroup.Id;
            }
        }

        public ClassificationModel SelectedClassification
        {
            get => _selectedClassification;
            set
            {
                // Same guard as SelectedGroup; a null is never stored here, so clearing the
                // selection has to bypass this setter, as LoadReportClassifications does.
                if (value == null || value.Id <= 0)
                {
                    return;
                }

                SetProperty(ref _selectedClassification, value);
                Report.Details.SelectedClassificationId = _selectedClassification.Id;
            }
        }

        public ObjectModel SelectedObject
        {
            get => _selectedObject;
            set
            {
                if (value == null || value.Id <= 0)
                {
                    return;
                }

                SetProperty(ref _selectedObject, value);
                // Stored on Details so that validation and upload, which receive the report, see
                // the chosen object.
                Report.Details.SelectedObjectId = _selectedObject.Id;
            }
        }

        public double UploadProgress
        {
            get => _uploadProgress;
            set
            {
                // Clamps the service's progress into 0..0.99, e.g. -0.2 becomes 0, 0.5 stays 0.5
                // and 1.0 becomes 0.99, so this setter never shows a finished bar.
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

        public bool IsClassificationAvailable
        {
            get
            {
                // True only when the configuration permits classification, a group is selected and
                // the loaded list has at least one entry; a null Report, Details or list yields
                // false.
                if (_configurationService.HasClassificationPermit && SelectedGroup != null)
                {
                    return Report?.Details?.Classifications?.Any() == true;
                }

                return false;
            }
        }

        /// <summary>
        /// Auto-forwarding is offered only to configurations without the classification permit but
        /// with the auto-forwarding permit, so the two options never show together.
        /// </summary>
        public bool IsAutoForwardingAvailable =>
            !_configurationService.HasClassificationPermit && _configurationService.HasAutoForwardingPermit;

        /// <summary>
        /// Mirrors OnAppearing, which skips fetching objects when locating is required.
        /// </summary>
        public bool IsObjectPickerVisible => !_preferencesService.IsLocateRequired;

        private void Details_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Only a group change triggers a reload; the load is not awaited, so the code that set
            // the id carries on without waiting for the fetch.
            if (e.PropertyName == nameof(IReportDetails.SelectedGroupId))
            {
                LoadReportClassifications().FireAndForgetSafeAsync();
            }
        }

        public ReportDetailsPageViewModel(INavigationService navigationService, IDeviceSizesService deviceSizes,
            IConfigurationService configurationService, IReportDetailsPageVMService reportDetailsPageVMService, IPreferencesService preferencesService)
            : base(navigationService, deviceSizes, configurationService)
        {
            _configurationService = configurationService;
            _reportDetailsPageVMService = reportDetailsPageVMService;
            _preferencesService = preferencesService;

            Title = "Report details page";
            // Commands are created once here, each wrapping one of the private async methods
            // below.
            CloseReportCommand = CommandFactory.Create(CloseReport);
            SendReportCommand = CommandFactory.Create(SendReport);
            PreviousStepCommand = CommandFactory.Create(PreviousStep);
            // Lets the view start the same classification load that a group change triggers.
            LoadReportClassificationsCommand = CommandFactory.Create(LoadReportClassifications);
        }

        public System.Windows.Input.ICommand CloseReportCommand { get; set; }
        public System.Windows.Input.ICommand SendReportCommand { get; set; }
        public System.Windows.Input.ICommand PreviousStepCommand { get; set; }
        public System.Windows.Input.ICommand LoadReportClassificationsCommand { get; set; }

        public override void Initialize(INavigationParameters parameters)
        {
            base.Initialize(parameters);
            // Copies the tenant's subject and description texts from configuration for display.
            TenantSubject = _configurationService.ReportSubject;
            TenantDescription = _configurationService.ReportDescription;
        }

        /// <summary>
        /// Being async void, this method has nothing to pass exceptions to, so everything runs
        /// inside the try and failures go to ex.Report.
        /// </summary>
        public override async void OnAppearing()
        {
            base.OnAppearing();

            try
            {
                // Offline, nothing is fetched and the lists keep whatever the report already
                // carries.
                if (!IsOnline)
                {
                    DisplayOfflineToastMessage();
                    return;
                }

                // Fetch groups
                var groups = await _reportDetailsPageVMService.FetchGroups().ConfigureAwait(false);

                // Successful
                if (groups.IsSuccess)
                {
                    Report.Details.Groups = groups.Data.ToList();
                    // Restores the group that was pre-filled in Details; if no fetched group
                    // matches, the null result is ignored by the setter.
                    SelectedGroup = Report.Details.Groups.FirstOrDefault(group => group.Id == Report.Details.SelectedGroupId);
                    // The locate requirement is copied onto Details so it travels with the report.
                    Report.Details.ShouldLocate = _preferencesService.IsLocateRequired;

                    // When user is required to locate himself he can't select gradsko oko object
                    if (Report.Details.ShouldLocate)
                    {
                        // Objects are neither fetched nor selected when locating is required,
                        // matching IsObjectPickerVisible.
                        return;
                    }


                    // Fetch Tenant Objects
                    var tenantObjects = await _reportDetailsPageVMService.FetchTenantObjects().ConfigureAwait(false);
                    if (!tenantObjects.IsSuccess)
                    {
                        DisplayToastSafe(tenantObjects.ErrorMessage);
                        return;
                    }
                    Report.Details.Objects = tenantObjects.Data.ToList();
                    // Restores the pre-filled object the same way as the group; no match leaves
                    // the selection untouched.
                    SelectedObject = Report.Details.Objects.FirstOrDefault(gradskoOkoObject => gradskoOkoObject.Id == Report.Details.SelectedObjectId);
                }
                else
                {
                    DisplayToastSafe(groups.ErrorMessage);
                }
            }
            catch (Exception ex)
            {
                ex.Report(typeof(ReportDetailsPageViewModel), "Failed", "OnAppearing");
            }
        }

        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);

            // We don't want to pop the user out of the report process caused by the error.
            // There's no point in him having a report object without any data.
            if (!parameters.TryGetValue("Report", out Report receivedReport))
            {
                // The current Report is kept and the page stays open; only a toast reports the
                // problem.
                DisplayToastSafe(GenericErrorMessage);
                return;
            }
            Report = receivedReport;

            // This line must be here because of the prefilled group.
            // When user selects the photo or movie we need to pre-fill some of the data
            // for better user experience. We save the object on the phone as a temp file.
            // The group can't be the same as the evidentiated object. Because of that
            // We've introduced another property SelectedGroupId, which get's pre-filled
            // SelectedClassification must be called after the Report is set
            SelectedClassification = receivedReport.Details.Classifications.FirstOrDefault(classification => classification.Id == receivedReport.Details.SelectedClassificationId);
        }

        public override void OnNavigatedFrom(INavigationParameters parameters)
        {
            // The same Report instance, with the user's selections, is passed on so the next or
            // previous page continues with it.
            parameters.Add("Report", Report);
            base.OnNavigatedFrom(parameters);
        }

        public override void Destroy()
        {
            base.Destroy();
            // Unhooking here stops a destroyed view model from still reacting to changes in the
            // shared Details object. Without a report received there is nothing to unhook.
            if (_report?.Details != null)
            {
                _report.Details.PropertyChanged -= Details_PropertyChanged;
            }
        }

        private async Task SendReport()
        {
            // The network is given a chance to come up before IsOnline is checked.
            await HandleNetworkProvision();

            if (!IsOnline)
            {
                DisplayOfflineToastMessage();
                return;
            }

            // Validation runs before any upload, so invalid details never reach
            // HandleCaseCreation.
            var validationResult = _reportDetailsPageVMService.ValidateReportDetails(Report.Details);

            // We have to display error message to user
            if (!validationResult.IsSuccess)
            {
                DisplayToastSafe(validationResult.ErrorMessage);
                return;
            }

            // The lambda can't return a value through ExecuteIfNotUploading, so this flag carries
            // the outcome out; it stays false unless the lambda reaches its last line.
            bool isSuccessfullyUploaded = false;

            await ExecuteIfNotUploading(async () =>
            {
                // Each progress report from the service goes through the clamping UploadProgress
                // setter.
                var result = await _reportDetailsPageVMService.HandleCaseCreation(Report, IsAutoForwarded, (newProgress) =>
                {
                    UploadProgress = newProgress;
                });

                // We have to display error message to user
                if (!result.IsSuccess)
                {
                    DisplayToastSafe(result.ErrorMessage);
                    return;
                }

                isSuccessfullyUploaded = true;
            }, nameof(SendReport));

            // If failed, do not navigate
            if (!isSuccessfullyUploaded)
            {
                return;
            }

            // Success -> Navigate to StatusPage
            _ = NavigationService.NavigateAndResetStack("HomePage/StatusPage",
                new NavigationParameters
                {
                    { "Title", "Report" },
                    { "TopMessage", StringDictionary["uspjesno_ste_evidentirali"] },
                    { "BottomMessage", StringDictionary["vasa_prijava_ce_biti_vidljiva"] }
                });
        }

        private async Task PreviousStep()
        {
            // Don't just invoke two GoBack = http://dev.prismlibrary.com/docs/navigating/gotchas/avoid-multiple-inner-page-navigations.html
            await NavigationService.GoBackAsync().ConfigureAwait(false);
        }

        /// <summary>
        /// Returns to the root page, leaving the report flow in one navigation.
        /// </summary>
        private async Task CloseReport()
        {
            await NavigationService.GoBackToRootAsync().ConfigureAwait(false);
        }

        private async Task LoadReportClassifications()
        {
            // Without a selected group there is no id to fetch by, so nothing is loaded.
            if (SelectedGroup == null)
            {
                return;
            }

            // Wrapped so the fetch runs only when the page is online and not already busy with
            // another guarded task.
            await ExecuteIfNotBusyAndOnline(async () =>
            {
                // Shown in the classification picker while the fetch is running.
                ClassificationTitle = LoadingClassificationsMessage;

                // Fetch classifications
                var classifications = await _reportDetailsPageVMService.FetchClassificationsByGroupId(SelectedGroup.Id).ConfigureAwait(false);
                if (!classifications.IsSuccess)
                {
                    DisplayToastSafe(classifications.ErrorMessage);
                    return;
                }
                // Replaces the whole list with the new group's classifications.
                Report.Details.Classifications = classifications.Data.ToList();
                // A classification of another group is dropped, so it is never sent with this one.
                if (Report.Details.Classifications.All(classification => classification.Id != SelectedClassification?.Id))
                {
                    // The field is set directly because the property setter ignores null; e.g. a
                    // selected id 7 with a new list of ids 3 and 5 clears the selection and sets
                    // the id to 0, and an empty list clears it as well.
                    SetProperty(ref _selectedClassification, null, nameof(SelectedClassification));
                    Report.Details.SelectedClassificationId = 0;
                }
                // Restores the prompt once the new list is in place.
                ClassificationTitle = ChooseClassificationMessage;

                // Force the view to hide the classification picker if there are no classifications
                RaisePropertyChanged(nameof(IsClassificationAvailable));
            }, nameof(LoadReportClassifications));
        }
    }
}
