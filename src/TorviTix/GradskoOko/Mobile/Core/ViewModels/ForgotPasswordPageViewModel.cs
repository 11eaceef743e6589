/*
 * Requests a password reset for the entered email and the stored user id, shows the outcome as a
 * toast and returns to the previous page on success. OnChangePassword does the checks and error
 * handling, ChangePassword makes the request, and Back and Close both just go back.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using TorviTix.GradskoOko.Mobile.Core.Exceptions;
using TorviTix.GradskoOko.Mobile.Core.Extensions;
using TorviTix.GradskoOko.Mobile.Core.Interfaces;
using TorviTix.GradskoOko.Mobile.Core.Interfaces.VM;
using Prism.Navigation;
using Xamarin.CommunityToolkit.ObjectModel;

namespace TorviTix.GradskoOko.Mobile.Core.ViewModels
{
    /// <summary>
    /// ForgotPasswordPageViewModel
    /// </summary>
    public class ForgotPasswordPageViewModel : ViewModelBase
    {
        private readonly CancellationTokenSource _ct;
        private readonly INavigationService _navigationService;
        private readonly IConfigurationService _configurationService;
        private readonly IForgotPasswordPageVMService _forgotPasswordPageVmService;

        private string _email;
        /// <summary>
        /// Email
        /// </summary>
        public string Email
        {
            get => _email;
            set => SetProperty(ref _email, value);
        }

        /// <summary>
        /// OnChangePassword
        /// </summary>
        public ICommand OnChangePasswordCommand { get; }

        /// <summary>
        /// BackCommand
        /// </summary>
        public ICommand BackCommand { get; set; }

        /// <summary>
        /// CloseCommand
        /// </summary>
        public ICommand CloseCommand { get; set; }

        public ForgotPasswordPageViewModel(INavigationService navigationService, IForgotPasswordPageVMService forgotPasswordPageVmService, IConfigurationService configService, IDeviceSizesService deviceSizesService) : base(navigationService, deviceSizesService, configService)
        {
            _ct = new CancellationTokenSource();

            _forgotPasswordPageVmService = forgotPasswordPageVmService;
            _configurationService = configService;
            _navigationService = navigationService;

            OnChangePasswordCommand = new AsyncCommand(OnChangePassword);
            BackCommand = new AsyncCommand(OnBack);
            CloseCommand = new AsyncCommand(OnClose);
        }

        private async Task OnChangePassword()
        {
            // IsBusy stays set for the whole attempt and is cleared in finally, also after the
            // early returns from a failed check.
            IsBusy = true;
            try
            {
                // An empty email gets its own message; a non-empty one must still pass the
                // service's format check.
                if (string.IsNullOrEmpty(Email))
                {
                    DisplayToastSafe(Strings["niste_unijeli_email"], 3000);
                    return;
                }
                if (!_forgotPasswordPageVmService.ValidateEmail(Email))
                {
                    DisplayToastSafe(Strings["unesite_valjanu_email_adresu"], 3000);
                    return;
                }

                await ChangePassword();
            }
            catch (Exception err)
            {
                // Any failure, including the PasswordChangeException thrown by ChangePassword, is
                // reported and its message becomes the toast.
                err.Report(typeof(ForgotPasswordPageViewModel), err.Message);
                DisplayToastSafe(err.Message, 3000);
            }
            finally
            {
                IsBusy = false;
            }
        }
        private async Task ChangePassword()
        {
            if (!string.IsNullOrWhiteSpace(Email))
            {
                var response = await _forgotPasswordPageVmService.ChangePassword(_configurationService.UserId, Email, _ct.Token);
                // A failed call or a false first item counts as failure; the second item, when
                // present, is the message used for both failure and success, with a local string
                // as fallback.
                if (!response.IsSuccess || !response.Data.Item1)
                    throw new PasswordChangeException(response.Data?.Item2 ?? Strings["reset_password_failed"]);

                DisplayToastSafe(response.Data?.Item2 ?? Strings["nova_lozinka_je_poslana_na_email"], 3000);
                // The page is left only after a successful request.
                await _navigationService.GoBackAsync();
            }
        }

        private async Task OnBack()
        {
            await _navigationService.GoBackAsync();
        }

        private async Task OnClose()
        {
            await _navigationService.GoBackAsync();
        }
    }
}
