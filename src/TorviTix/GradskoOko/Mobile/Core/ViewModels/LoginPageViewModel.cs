/*
 * Signs a user in with email and password and, on success, replaces the navigation stack with the
 * home page. The service validates the inputs before the busy guard or any network check. The
 * login then runs under ExecuteIfNotBusy, and failures become toasts. The other commands open the
 * forgot-password page modally, open registration, or clear all stored preferences and restart at
 * the activation page.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using TorviTix.GradskoOko.Mobile.Core.Exceptions;
using TorviTix.GradskoOko.Mobile.Core.Extensions;
using TorviTix.GradskoOko.Mobile.Core.Interfaces;
using TorviTix.GradskoOko.Mobile.Core.Interfaces.VM;
using Prism.Navigation;
using Xamarin.CommunityToolkit.ObjectModel;
using Xamarin.Forms;

namespace TorviTix.GradskoOko.Mobile.Core.ViewModels
{
    /// <summary>
    /// LoginPageViewModel
    /// </summary>
    public class LoginPageViewModel : ViewModelBase
    {
        private readonly ILoginPageVMService _loginPageVMService;
        private readonly IConfigurationService _configurationService;
        private readonly IPreferencesService _preferencesService;

        private readonly System.Threading.CancellationTokenSource _ct;
        private string _email;
        /// <summary>
        /// Email
        /// </summary>
        public string Email
        {
            get => _email;
            set => SetProperty(ref _email, value);
        }

        private string _password;
        /// <summary>
        /// Password
        /// </summary>
        public string Password
        {
            get => _password;
            set => SetProperty(ref _password, value);
        }

        private string _tenantName;
        /// <summary>
        /// TenantName
        /// </summary>
        public string TenantName
        {
            get => _tenantName;
            set => SetProperty(ref _tenantName, value);
        }

        /// <summary>
        /// OnRegister
        /// </summary>
        public ICommand OnRegisterCommand { get; }
        /// <summary>
        /// OnLogin
        /// </summary>
        public ICommand OnLoginCommand { get; }
        /// <summary>
        /// OnForgotPassword
        /// </summary>
        public ICommand OnForgotPasswordCommand { get; }
        /// <summary>
        /// Deactivate
        /// </summary>
        public ICommand DeactivateCommand { get; }

        public LoginPageViewModel(INavigationService navigationService, ILoginPageVMService loginPageVmService, IConfigurationService configurationService, IDeviceSizesService deviceSizesService, IPreferencesService preferencesService) : base(navigationService, deviceSizesService, configurationService)
        {
            _loginPageVMService = loginPageVmService;
            _configurationService = configurationService;
            _preferencesService = preferencesService;
            _ct = new System.Threading.CancellationTokenSource();

            OnLoginCommand = new AsyncCommand(OnLogin);
            OnForgotPasswordCommand = new Command(OnForgotPassword);
            OnRegisterCommand = new Command(OnRegister);
            DeactivateCommand = new Command(Deactivate);
            // The tenant name is read once, when the view model is constructed.
            TenantName = _configurationService.TenantName;
        }

        private async Task OnLogin()
        {
            // Validation runs before the busy guard, so invalid input gets the service's message
            // at once without any network call.
            var (succeeded, error) = _loginPageVMService.ValidateInputs(Email, Password);
            if (!succeeded)
            {
                DisplayToastSafe(error, 3000);
                return;
            }

            await ExecuteIfNotBusy(async () =>
            {
                try
                {
                    await LoginAndNavigateNext();
                }
                catch (LoginException err) when (!string.IsNullOrWhiteSpace(err.Message))
                {
                    DisplayToastSafe(err.Message, 3000);
                    err.Report(typeof(LoginPageViewModel), "Login failed");
                }
                catch (Exception err)
                {
                    DisplayToastSafe(Strings.StringDictionary["login_failed"], 3000);
                    err.Report(typeof(LoginPageViewModel), "Login failed");
                }
            }, nameof(OnLogin));
        }
        private async Task LoginAndNavigateNext()
        {
            await HandleNetworkProvision();
            // Offline returns without an exception, so only the offline toast appears and neither
            // catch runs.
            if (!IsOnline)
            {
                DisplayOfflineToastMessage();
                return;
            }

            var response = await _loginPageVMService.Login(Email, Password, _ct.Token);

            // A failed response becomes a LoginException carrying the server's error message,
            // which OnLogin shows when it is not blank.
            if (!response.IsSuccess) throw new LoginException(response.ErrorMessage);

            NavigationService.NavigateAndResetStack("HomePage");
        }
        private void OnForgotPassword()
        {
            // Started without awaiting; the page opens modally, animated and with no parameters.
            NavigationService.NavigateAsync("ForgotPasswordPage", null, useModalNavigation: true, animated: true);
        }
        private void OnRegister()
        {
            NavigationService.NavigateAsync("RegistrationPage");
        }
        private void Deactivate()
        {
            // All stored preferences are cleared before the stack is reset to the activation page.
            _preferencesService.Clear();
            NavigationService.NavigateAndResetStack("ActivationPage");
        }
    }
}
