/*
 * Gives every view model Prism's lifecycle hooks as empty virtual methods, guards that wrap
 * commands, and toast and error reporting. The constructor resolves the connectivity service and
 * event aggregator from the Prism container. It reads the connection once and subscribes to
 * ConnectivityChanged, so IsOnline follows the network from then on. ExecuteIfNotBusyAndOnline
 * re-reads connectivity first, then runs the action only if no other busy action is active. Any
 * exception inside a guard is reported and shown as the generic toast instead of escaping. IsBusy
 * and IsUploading are separate flags, so an upload and a busy action can run at the same time.
 */
using System;
using System.Threading.Tasks;
using Prism;
using Prism.AppModel;
using Prism.Ioc;
using Prism.Mvvm;
using Prism.Navigation;
using TorviTix.GradskoOko.Mobile.Core.Events;
using TorviTix.GradskoOko.Mobile.Core.Extensions;
using TorviTix.GradskoOko.Mobile.Core.Interfaces;
using TorviTix.GradskoOko.Mobile.Core.Models.Enum;
using TorviTix.GradskoOko.Mobile.Core.Views.Base;
using Prism.Events;
using Xamarin.CommunityToolkit.Extensions;
using Xamarin.Forms;

namespace TorviTix.GradskoOko.Mobile.Core.ViewModels
{
    /// <summary>
    /// Base of every view model: navigation callbacks, busy and upload guards, connectivity,
    /// toasts, and the values the base pages bind (bar sizes, version, subsystem, strings).
    /// </summary>
    public class ViewModelBase : BindableBase, IInitialize, INavigationAware, IDestructible, IPageLifecycleAware, IClosablePage, IErrorHandler
    {
        private readonly IDeviceSizesService _deviceSizesService;
        private readonly IConfigurationService _configurationService;
        private readonly IConnectivityService _connectivityService;

        private string _title;
        private bool _isBusy;
        private bool _isUploading;
        /// <summary>
        /// The constructor writes this field directly, so its first value raises no
        /// PropertyChanged.
        /// </summary>
        private bool _isOnline;

        protected INavigationService NavigationService { get; }

        /// <summary>
        /// Looked up in Strings on each read; the same text serves every unexpected error and every
        /// generic service failure.
        /// </summary>
        protected static string GenericErrorMessage => Strings.StringDictionary["problem_se_pojavio"];

        /// <summary>
        /// Its indexer reads the shared static dictionary, so bindings can fetch a text by key
        /// through this property.
        /// </summary>
        public Strings Strings { get; } = new Strings();

        public string Title
        {
            get => _title;
            set => SetProperty(ref _title, value);
        }

        public bool IsBusy
        {
            get => _isBusy;
            set => SetProperty(ref _isBusy, value);
        }

        public bool IsUploading
        {
            get => _isUploading;
            set => SetProperty(ref _isUploading, value);
        }

        /// <summary>
        /// Read at construction and refreshed by HandleNetworkProvision and ConnectivityChanged.
        /// </summary>
        public bool IsOnline
        {
            get => _isOnline;
            set => SetProperty(ref _isOnline, value);
        }

        public virtual float StatusBarHeight => _deviceSizesService.StatusBarHeight;

        public virtual float ActionBarHeight => _deviceSizesService.ActionBarHeight;

        public float BottomSafeAreaSize => _deviceSizesService.BottomSafeAreaSize;

        /// <summary>
        /// The year comes from the local clock on every read, and the version from the
        /// configuration service.
        /// </summary>
        public string VersionAndCopyright => $"v{_configurationService.Version} © {DateTime.Now.Year}";

        public Subsystem Subsystem => _configurationService.Subsystem;

        /// <summary>
        /// At most one of these three is true, and none is true when Subsystem holds any other
        /// value.
        /// </summary>
        public bool IsGradskoOko => Subsystem == Subsystem.GradskoOko;

        public bool IsNorteNex => Subsystem == Subsystem.NorteNex;

        public bool IsPlavoOko => Subsystem == Subsystem.PlavoOko;

        public bool IsBackgroundViewVisible => true;

        public ViewModelBase(INavigationService navigationService, IDeviceSizesService deviceSizesService, IConfigurationService configurationService)
        {
            NavigationService = navigationService;
            _deviceSizesService = deviceSizesService;
            _configurationService = configurationService;

            // Resolved from the container, so derived constructors pass only navigation, device
            // sizes and configuration.
            var container = PrismApplicationBase.Current.Container;
            _connectivityService = container.Resolve<IConnectivityService>();
            _isOnline = _connectivityService.IsConnected();
            // Every ConnectivityChanged event overwrites IsOnline with the connection state it
            // carries.
            container.Resolve<IEventAggregator>().GetEvent<ConnectivityChanged>().Subscribe(isConnected => IsOnline = isConnected);
        }

        public virtual void Initialize(INavigationParameters parameters)
        {
        }

        public virtual void OnNavigatedTo(INavigationParameters parameters)
        {
        }

        public virtual void OnNavigatedFrom(INavigationParameters parameters)
        {
        }

        public virtual void OnAppearing()
        {
        }

        public virtual void OnDisappearing()
        {
        }

        public virtual void Destroy()
        {
        }

        /// <summary>
        /// What the hardware back button runs on the base pages.
        /// </summary>
        public virtual async Task Close()
        {
            await NavigationService.GoBackAsync();
        }

        protected Task HandleNetworkProvision()
        {
            // Synchronous despite returning a Task; it only re-reads the connection state into
            // IsOnline.
            IsOnline = _connectivityService.IsConnected();
            return Task.CompletedTask;
        }

        protected async Task ExecuteIfNotBusy(Func<Task> action, string name = null)
        {
            // A call made while another is running returns at once without queuing, so a double
            // tap runs the action only once.
            if (IsBusy)
            {
                return;
            }

            IsBusy = true;
            try
            {
                await action();
            }
            catch (Exception ex)
            {
                // Exceptions are reported and shown here, so a caller awaiting this method never
                // sees them.
                HandleError(ex, name);
            }
            finally
            {
                // The flag is cleared whether the action succeeded or threw, so a failure cannot
                // leave the page stuck busy.
                IsBusy = false;
            }
        }

        protected void ExecuteIfNotBusy(Action action, string name = null)
        {
            // Wraps the action in a completed task and starts the async overload without awaiting
            // it, so the same busy guard and error handling apply.
            ExecuteIfNotBusy(() =>
            {
                action();
                return Task.CompletedTask;
            }, name).FireAndForgetSafeAsync(this);
        }

        protected async Task ExecuteIfNotBusyAndOnline(Func<Task> action, string name = null)
        {
            // Connectivity is read again before each guarded action instead of relying only on the
            // last event.
            await HandleNetworkProvision();
            if (!IsOnline)
            {
                // When offline the method returns before IsBusy is touched, so the offline toast
                // does not block later calls.
                DisplayOfflineToastMessage();
                return;
            }

            await ExecuteIfNotBusy(action, name);
        }

        protected async Task ExecuteIfNotUploading(Func<Task> action, string name = null)
        {
            // The same pattern as ExecuteIfNotBusy but on IsUploading, so an upload is not blocked
            // by a busy action, nor a busy action by an upload.
            if (IsUploading)
            {
                return;
            }

            IsUploading = true;
            try
            {
                await action();
            }
            catch (Exception ex)
            {
                HandleError(ex, name);
            }
            finally
            {
                IsUploading = false;
            }
        }

        /// <summary>
        /// Shown on the main thread from any thread; a failure to show is only reported.
        /// </summary>
        protected void DisplayToastSafe(string message, int durationMilliseconds = 3000)
        {
            // BeginInvokeOnMainThread queues the work and returns at once, so the caller does not
            // wait for the toast.
            Device.BeginInvokeOnMainThread(async () =>
            {
                try
                {
                    await Application.Current.MainPage.DisplayToastAsync(message, durationMilliseconds);
                }
                catch (Exception ex)
                {
                    ex.Report(GetType(), "Toast failed", nameof(DisplayToastSafe));
                }
            });
        }

        protected void DisplayOfflineToastMessage()
        {
            // The indexer reads the same dictionary as StringDictionary; "no_internet" is the
            // offline text.
            DisplayToastSafe(Strings["no_internet"]);
        }

        /// <summary>
        /// The public IErrorHandler entry; it reports with no action name attached.
        /// </summary>
        public void HandleError(Exception ex)
        {
            HandleError(ex, null);
        }

        private void HandleError(Exception ex, string name)
        {
            // The report receives the concrete view model type, the generic text and the action
            // name, while the user sees only the generic text.
            ex.Report(GetType(), GenericErrorMessage, name);
            DisplayToastSafe(GenericErrorMessage);
        }
    }
}
