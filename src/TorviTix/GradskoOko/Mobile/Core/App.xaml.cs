/*
 * Boots the Prism application: RegisterTypes fills the container with shared services, per-page
 * view-model services and navigable pages, and OnInitialized then loads the XAML, creates the
 * connectivity service and opens the first page. Prism calls RegisterTypes before OnInitialized,
 * so any type resolved at start-up must be registered there first. The start page is chosen from
 * stored preferences and opened on a fresh navigation stack, so Back cannot leave it.
 */
using Prism;
using Prism.Ioc;
using TorviTix.GradskoOko.Mobile.Core.Extensions;
using TorviTix.GradskoOko.Mobile.Core.Interfaces;
using TorviTix.GradskoOko.Mobile.Core.Interfaces.Infrastructure;
using TorviTix.GradskoOko.Mobile.Core.Interfaces.VM;
using TorviTix.GradskoOko.Mobile.Core.Interfaces.Wrapper;
using TorviTix.GradskoOko.Mobile.Core.Services.Common;
using TorviTix.GradskoOko.Mobile.Core.Services.Infrastructure;
using TorviTix.GradskoOko.Mobile.Core.Services.VM;
using TorviTix.GradskoOko.Mobile.Core.Views;
using Xamarin.Forms.Xaml;

[assembly: XamlCompilation(XamlCompilationOptions.Compile)]
namespace TorviTix.GradskoOko.Mobile.Core
{
    public partial class App : PrismApplication
    {
        /// <summary>
        /// The platform head hands in its initializer, which registers the device services.
        /// </summary>
        public App(IPlatformInitializer initializer) : base(initializer)
        {
        }

        /// <summary>
        /// Prism declares this override as void, so the navigation is awaited inside an async void
        /// method and Prism's caller does not wait for it to finish.
        /// </summary>
        protected override async void OnInitialized()
        {
            InitializeComponent();

            // Created now so connectivity changes are published from the start.
            Container.Resolve<IConnectivityService>();

            var preferences = Container.Resolve<IPreferencesService>();
            // Activation is checked first. A device not yet activated goes to ActivationPage even
            // if credentials are stored. An activated device with credentials goes to HomePage,
            // and one without them goes to LoginPage.
            var page = !preferences.IsActivated ? "ActivationPage" : preferences.HasCredentials ? "HomePage" : "LoginPage";
            // The chosen name must match a page registered for navigation in RegisterTypes, or
            // navigation has no page to build.
            await NavigationService.NavigateAndResetStack(page);
        }

        protected override void RegisterTypes(IContainerRegistry containerRegistry)
        {
            // Singletons give one instance for the container's lifetime, shared by every class
            // that asks for it, so any state these services hold outlives the pages that use it.
            containerRegistry.RegisterSingleton<IXamarinEssentialsService, XamarinEssentialsService>();
            containerRegistry.RegisterSingleton<IConfigurationService, ConfigurationService>();
            containerRegistry.RegisterSingleton<IPreferencesService, PreferenceService>();
            containerRegistry.RegisterSingleton<ICredentialsService, CredentialsService>();
            containerRegistry.RegisterSingleton<IConnectivityService, ConnectivityService>();
            containerRegistry.RegisterSingleton<ILogService, LogService>();
            containerRegistry.RegisterSingleton<IApiService, ApiService>();
            containerRegistry.RegisterSingleton<IGradskoOkoApi, GradskoOkoApi>();
            containerRegistry.RegisterSingleton<IErrorLoggerService, ErrorLoggerService>();
            containerRegistry.RegisterSingleton<ILocationService, LocationService>();
            containerRegistry.RegisterSingleton<IMediaService, MediaService>();
            containerRegistry.RegisterSingleton<ISystemCheckerService, SystemCheckerService>();
            // Keeps the filter lists it loaded until logout clears them.
            containerRegistry.RegisterSingleton<IFilterPageVMService, FilterPageVMService>();

            // Register makes a new instance at each resolve, so a page's view-model service
            // carries no state over from an earlier visit.
            containerRegistry.Register<IActivationPageVMService, ActivationPageVMService>();
            containerRegistry.Register<ILoginPageVMService, LoginPageVMService>();
            containerRegistry.Register<IRegistrationPageVMService, RegistrationPageVMService>();
            containerRegistry.Register<IForgotPasswordPageVMService, ForgotPasswordPageVMService>();
            containerRegistry.Register<IHomePageVMService, HomePageVMService>();
            containerRegistry.Register<IReportPhotosPageVMService, ReportPhotosPageVMService>();
            containerRegistry.Register<IReportLocationPageVMService, ReportLocationPageVMService>();
            containerRegistry.Register<IReportMapPageVMService, ReportMapPageVMService>();
            containerRegistry.Register<IReportDetailsPageVMService, ReportDetailsPageVMService>();
            containerRegistry.Register<IReportSolvePageVMService, ReportSolvePageVMService>();
            containerRegistry.Register<ISubjectListPageVMService, SubjectListPageVMService>();
            containerRegistry.Register<ISubjectPageVMService, SubjectPageVMService>();

            // Each page is registered under its class name, which is the name used in navigation
            // paths such as /NavPage/HomePage. NavPage must stay registered, because
            // NavigateAndResetStack puts it at the root of every reset.
            containerRegistry.RegisterForNavigation<NavPage>();
            containerRegistry.RegisterForNavigation<ActivationPage>();
            containerRegistry.RegisterForNavigation<LoginPage>();
            containerRegistry.RegisterForNavigation<RegistrationPage>();
            containerRegistry.RegisterForNavigation<ForgotPasswordPage>();
            containerRegistry.RegisterForNavigation<StatusPage>();
            containerRegistry.RegisterForNavigation<HomePage>();
            containerRegistry.RegisterForNavigation<ReportPhotosPage>();
            containerRegistry.RegisterForNavigation<ReportLocationPage>();
            containerRegistry.RegisterForNavigation<ReportMapPage>();
            containerRegistry.RegisterForNavigation<ReportDetailsPage>();
            containerRegistry.RegisterForNavigation<SubjectListPage>();
            containerRegistry.RegisterForNavigation<FilterPage>();
            containerRegistry.RegisterForNavigation<SubjectPage>();
            containerRegistry.RegisterForNavigation<SolvePage>();
            containerRegistry.RegisterForNavigation<ImageViewPage>();
        }
    }
}
