/*
 * Runs the location step of a report wizard. It takes the Report from the navigation parameters
 * and fills Address and City either from a GPS lookup or from what the user types. It then passes
 * the Report on when the page is left. Any change to Address or City writes straight into
 * Report.Location and sets _isAddressCustomSet, and loading from the Report or from a lookup
 * clears that flag again. When the flag is set, NextStep geocodes the typed text and puts the
 * result in Report.Location before it opens ReportDetailsPage.
 */
using TorviTix.GradskoOko.Mobile.Core.Extensions;
using TorviTix.GradskoOko.Mobile.Core.Factories;
using TorviTix.GradskoOko.Mobile.Core.Interfaces;
using TorviTix.GradskoOko.Mobile.Core.Interfaces.VM;
using TorviTix.GradskoOko.Mobile.Core.Models.Enum;
using TorviTix.GradskoOko.Mobile.Core.Models.UI;
using Prism.Commands;
using Prism.Navigation;
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.CommunityToolkit.ObjectModel;
using Strings = TorviTix.GradskoOko.Mobile.Core.Strings;

namespace TorviTix.GradskoOko.Mobile.Core.ViewModels
{
    public class ReportLocationPageViewModel : ViewModelBase
    {
        #region Fields
        private readonly IReportLocationPageVMService _reportLocationPageVMService;
        private bool _isNextStepEnabled;
        private Report _report;
        private string _address;
        private string _city;
        /// <summary>
        /// True only while Address or City holds text the user changed; NextStep geocodes the typed
        /// address only when this is true.
        /// </summary>
        private bool _isAddressCustomSet;
        /// <summary>
        /// Cancels pending location lookups; OnNavigatedFrom cancels it and a cancelled source
        /// cannot be reused, so OnAppearing creates a fresh one.
        /// </summary>
        private CancellationTokenSource _ct;
        #endregion

        #region Constructors
        public ReportLocationPageViewModel(INavigationService navigationService, IDeviceSizesService deviceSizesService, IReportLocationPageVMService reportLocationPageVMService, IConfigurationService configurationService) : base(navigationService, deviceSizesService, configurationService)
        {
            _reportLocationPageVMService = reportLocationPageVMService;

            PreviousStepCommand = CommandFactory.Create(PreviousStep);
            CloseReportCommand = CommandFactory.Create(CloseReport);
            LocateUserCommand = CommandFactory.Create(LocateUser);
            OpenMapCommand = CommandFactory.Create(OnOpenMap);


            // The command can run only when Address and City are both non-empty, and
            // ObservesProperty re-checks that whenever either raises PropertyChanged, so clearing
            // City disables the button at once.
            NextStepCommand = new DelegateCommand(async () => await NextStep(), 
             () => !string.IsNullOrEmpty(Address) && !string.IsNullOrEmpty(City))
            .ObservesProperty(() => Address)
            .ObservesProperty(() => City);

            _ct = new CancellationTokenSource();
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

        public string Address
        {
            get => _address;
            set
            {
                // An equal value returns early, so assigning the same text neither marks the
                // address as custom nor raises a change.
                if (_address == value) return;
                _isAddressCustomSet = true;
                _address = value;
                // Requires Report and its Location to be set already; the write keeps
                // Report.Location matching the edited field.
                Report.Location.Address = _address;
                RaisePropertyChanged();
            }
        }

        public string City
        {
            get => _city;
            set
            {
                if (_city == value) return;
                _isAddressCustomSet = true;
                _city = value;
                Report.Location.City = _city;
                RaisePropertyChanged();
            }
        }

        public IAsyncCommand LocateUserCommand { get; set; }
        public IAsyncCommand PreviousStepCommand { get; set; }
        public ICommand CloseReportCommand { get; set; }
        public ICommand OpenMapCommand { get; set; }
        public DelegateCommand NextStepCommand { get; set; }

        public override void OnAppearing()
        {
            base.OnAppearing();
            // Replaces the source cancelled by the previous OnNavigatedFrom, so lookups started
            // after this appearance are not cancelled at once.
            _ct = new CancellationTokenSource();
        }

        #endregion

        #region Methods
        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);
            // Automatic location runs only on a New navigation; coming back to this page from the
            // map or details page skips it.
            if (parameters.GetNavigationMode() == NavigationMode.New)
            {
                // This tests the Report already held by this view model, before the incoming one
                // is assigned below.
                if (Report?.Location?.Location == null)
                {
                    //locate the user automatically, when this page opens (automatic form location);
                    // queued, so it starts once the Report below is set and cannot write into null
                    Xamarin.Forms.Device.BeginInvokeOnMainThread(() => LocateUser().FireAndForgetSafeAsync());
                }
            }

            // Without a Report parameter the method stops after the toast, leaving Report, Address
            // and City as they were.
            if (!parameters.TryGetValue("Report", out Report report))
            {
                DisplayToastSafe(GenericErrorMessage);
                return;
            }

            Report = report;
            // These go through the setters, which set the custom flag; the next line clears it, so
            // values loaded from the Report do not count as typed.
            Address = Report.Location.Address;
            City = Report.Location.City;
            _isAddressCustomSet = false;
        }

        public override void OnNavigatedFrom(INavigationParameters parameters)
        {
            // The next or previous page receives the Report, including any edited location.
            parameters.Add("Report", Report);
            // Stops a GPS or geocoding lookup still running for this page.
            _ct.Cancel();
            base.OnNavigatedFrom(parameters);
        }

        private async Task LocateUser()
        {
            await ExecuteIfNotBusyAndOnline(async () =>
            {
                try
                {
                    ServiceResponse<ReportLocation> locationResponse = 
                        await _reportLocationPageVMService.ProvideLocation(LocationOption.LocateMe, _ct.Token).ConfigureAwait(false);

                    if (!locationResponse.IsSuccess)
                    {
                        DisplayToastSafe(locationResponse.ErrorMessage);
                        return;
                    }

                    // The lookup result replaces the whole location, and the flag is reset so
                    // NextStep does not geocode the GPS address again.
                    Report.Location = locationResponse.Data;

                    Address = Report.Location.Address;
                    City = Report.Location.City;
                    _isAddressCustomSet = false;
                }
                catch
                {
                    // ignore
                }
            }, "LocateUser");
        }

        private async Task NextStep()
        {
            await ExecuteIfNotBusyAndOnline(async () =>
            {
                //if user manually typed the address fill Report.Location object based on the address provided
                if (_isAddressCustomSet)
                {
                    // For example, Address "Main Street 5" and City "Springfield" give the query
                    // "Main Street 5, Springfield".
                    string addressQuery = $"{Address}, {City}";
                    ServiceResponse<ReportLocation> locationResponse = await _reportLocationPageVMService.ProvideLocation(LocationOption.LocationFromAddress, _ct.Token, addressQuery: addressQuery);

                    // A success with no data or with an empty address counts as a failure, and the
                    // user stays on this page after the localized prompt.
                    if (!locationResponse.IsSuccess || locationResponse.Data == null || string.IsNullOrEmpty(locationResponse.Data?.Address))
                    {
                        DisplayToastSafe(Strings.StringDictionary["molimo_locirajte_svoju_lokaciju_na_karti_ili_pomocu_gps_usluge"]);
                        return;
                    }

                    // Builds a new ReportLocation from the response fields instead of keeping the
                    // response object.
                    Report.Location = new ReportLocation()
                    {
                        Address = locationResponse.Data.Address,
                        City = locationResponse.Data.City,
                        HouseNumber = locationResponse.Data.HouseNumber,
                        Location = locationResponse.Data.Location,
                        Street = locationResponse.Data.Street,
                        ZipCode = locationResponse.Data.ZipCode
                    };
                }

                // When the flag is false, the location already set by GPS, the map or the Report
                // itself is used unchanged.
                await NavigationService.NavigateAsync("ReportDetailsPage");
            }, "NextStep");
        }

        public async Task PreviousStep()
        {
            await NavigationService.GoBackAsync().ConfigureAwait(false);
        }

        public async Task CloseReport()
        {
            await NavigationService.GoBackToRootAsync().ConfigureAwait(false);
        }

        public async Task OnOpenMap()
        {
            // The map page is opened only when online; offline, the user sees the offline toast
            // and stays on this page.
            if (!IsOnline)
            {
                DisplayOfflineToastMessage();
                return;
            }
            await NavigationService.NavigateAsync("ReportMapPage");
        }
        #endregion
    }
}
