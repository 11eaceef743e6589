/*
 * Drives the start page after login: it shows the tenant name and an optional link from
 * configuration, and it checks the system version to prompt for an app download when the page is
 * initialized or shown again. Every command first checks NeedAppInstall and, when set, reruns that
 * check instead of acting; listing and reporting also require a network connection. Each check
 * gets a new cancellation source, which is cancelled when the page is left. Logout clears the
 * filter cache, logs the user out and resets the stack to the login page.
 */
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using TorviTix.GradskoOko.Mobile.Core.Extensions;
using TorviTix.GradskoOko.Mobile.Core.Interfaces;
using TorviTix.GradskoOko.Mobile.Core.Interfaces.VM;
using Prism.Navigation;
using Xamarin.CommunityToolkit.ObjectModel;
using Xamarin.Forms;

namespace TorviTix.GradskoOko.Mobile.Core.ViewModels
{
    /// <summary>
    /// HomePageViewModel
    /// </summary>
    public class HomePageViewModel : ViewModelBase
    {
        private readonly IHomePageVMService _homePageVMService;
        private readonly IConfigurationService _configurationService;
        private readonly IFilterPageVMService _filterPageVMService;

        private string _tenantName;
        /// <summary>
        /// TenantName
        /// </summary>
        public string TenantName
        {
            get => _tenantName;
            set => SetProperty(ref _tenantName, value);
        }

        private bool _isLinkVisible;
        /// <summary>
        /// IsLinkVisible
        /// </summary>
        public bool IsLinkVisible
        {
            get => _isLinkVisible;
            set => SetProperty(ref _isLinkVisible, value);
        }

        private string _linkDescription;
        /// <summary>
        /// LinkDescription
        /// </summary>
        public string LinkDescription
        {
            get => _linkDescription;
            set => SetProperty(ref _linkDescription, value);
        }

        /// <summary>
        /// LogoutCommand
        /// </summary>
        public ICommand LogoutCommand { get; set; }

        /// <summary>
        /// ListReportsCommand
        /// </summary>
        public IAsyncCommand ListReportsCommand { get; set; }

        /// <summary>
        /// ReportCommand
        /// </summary>
        public IAsyncCommand ReportCommand { get; set; }

        /// <summary>
        /// OpenLinkCommand
        /// </summary>
        public IAsyncCommand OpenLinkCommand { get; set; }

        /// <summary>
        /// Belongs to the latest version check; replaced for each check and null before the first
        /// one and after leaving the page.
        /// </summary>
        private CancellationTokenSource _cts;
        /// <summary>
        /// HomePageViewModel
        /// </summary>
        /// <param name="navigationService"></param>
        /// <param name="homePageVMService"></param>
        /// <param name="configurationService"></param>
        /// <param name="deviceSizesService"></param>
        /// <param name="filterPageVMService"></param>
        public HomePageViewModel(INavigationService navigationService, IHomePageVMService homePageVMService, IConfigurationService configurationService, IDeviceSizesService deviceSizesService, IFilterPageVMService filterPageVMService) : base(navigationService, deviceSizesService, configurationService)
        {
            _homePageVMService = homePageVMService;
            _configurationService = configurationService;
            _filterPageVMService = filterPageVMService;
            Title = "Home page";

            LogoutCommand = CommandFactory.Create(Logout);
            ListReportsCommand = CommandFactory.Create(ListReports);
            ReportCommand = CommandFactory.Create(Report);
            OpenLinkCommand = CommandFactory.Create(OpenLink);
        }

        public override void Initialize(INavigationParameters parameters)
        {
            base.Initialize(parameters);
            TenantName = _configurationService.TenantName;
            LinkDescription = _configurationService.LinkDescription;
            // The link is shown only when both a description and a link address are configured.
            IsLinkVisible = !string.IsNullOrEmpty(LinkDescription) && !string.IsNullOrEmpty(_configurationService.Link);
            // Initialize forces a check and OnNavigatedTo forces one on each arrival; each new
            // check disposes the previous source.
            CheckAppDownload(forceCheck: true);
        }

        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);
            CheckAppDownload(forceCheck: true);
        }

        public override void OnNavigatedFrom(INavigationParameters parameters)
        {
            base.OnNavigatedFrom(parameters);
            // Stops the running check; OnNavigatedTo starts a new one on return. _cts is set to
            // null, so a second leave without a return has nothing disposed to cancel.
            _cts?.Cancel();
            _cts?.Dispose();
            _cts = null;
        }

        private void CheckAppDownload(bool forceCheck = false)
        {
            RegenerateCancellationTokenSource();
            // The check is started without being awaited and handed to FireAndForgetSafeAsync
            // along with this view model.
            _homePageVMService.CheckSystemVersionAndNotifyAppDownload(forceCheck, _cts.Token).FireAndForgetSafeAsync(this);
        }

        private void RegenerateCancellationTokenSource()
        {
            // The previous source is disposed without being cancelled before the new one takes its
            // place.
            _cts?.Dispose();
            _cts = new CancellationTokenSource();
        }

        private void Logout()
        {
            // Clears the filter cache, logs out through the service, then replaces the navigation
            // stack with the login page.
            _filterPageVMService.ClearCacheIfNeeded(true);
            _homePageVMService.PerformUserLogout();
            NavigationService.NavigateAndResetStack("LoginPage");
        }

        private async Task ListReports()
        {
            // While an install is required, the non-forced check runs again and navigation is
            // skipped; Report and OpenLink use the same gate.
            if (_homePageVMService.NeedAppInstall)
            {
                CheckAppDownload();
                return;
            }
            // Network state is refreshed before IsOnline is read, so an offline device gets a
            // toast instead of the list page.
            await HandleNetworkProvision();
            if (!IsOnline)
            {
                DisplayOfflineToastMessage();
                return;
            }

            await NavigationService.NavigateAsync("SubjectListPage").ConfigureAwait(false);
        }

        private async Task Report()
        {
            if (_homePageVMService.NeedAppInstall)
            {
                CheckAppDownload();
                return;
            }
            await HandleNetworkProvision();
            if (!IsOnline)
            {
                DisplayOfflineToastMessage();
                return;
            }

            await NavigationService.NavigateAsync("ReportPhotosPage").ConfigureAwait(false);
        }

        private async Task OpenLink()
        {
            if (_homePageVMService.NeedAppInstall)
            {
                CheckAppDownload();
                return;
            }

            // The link is opened on the main thread, and ConfigureAwait(true) keeps the
            // continuation there.
            await Device.InvokeOnMainThreadAsync(async () =>
            {
                await _homePageVMService.TryOpenCityLink().ConfigureAwait(true);
            });
        }
    }
}
