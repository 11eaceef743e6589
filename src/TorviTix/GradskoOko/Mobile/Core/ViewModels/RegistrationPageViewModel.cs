/*
 * Runs a registration screen whose bound RegistrationForm is validated locally by the injected
 * service and then submitted through that service inside the base class's
 * ExecuteIfNotBusyAndOnline wrapper. A successful submission resets the navigation stack to a
 * login page topped by a status page that shows confirmation messages. Any failure shows a
 * three-second toast and leaves the user on the form. Back and close both simply pop one page.
 */
using System;
using System.Windows.Input;
using System.Threading;
using System.Threading.Tasks;
using Prism.Navigation;
using TorviTix.GradskoOko.Mobile.Core.Models.UI;
using TorviTix.GradskoOko.Mobile.Core.Interfaces;
using TorviTix.GradskoOko.Mobile.Core.Interfaces.VM;
using static TorviTix.GradskoOko.Mobile.Core.Strings;
using TorviTix.GradskoOko.Mobile.Core.Extensions;
using Xamarin.CommunityToolkit.ObjectModel;

namespace TorviTix.GradskoOko.Mobile.Core.ViewModels
{
    public class RegistrationPageViewModel : ViewModelBase
    {
        private readonly IRegistrationPageVMService _vmService;

        RegistrationForm _registrationForm;
        public RegistrationForm RegistrationForm
        {
            get => _registrationForm;
            // Assigning a new form goes through SetProperty so bindings are notified of the
            // replacement instance.
            set => SetProperty(ref _registrationForm, value);
        }

        public ICommand RegisterCommand { get; set; }
        public ICommand BackCommand { get; set; }
        public ICommand CloseCommand { get; set; }
        /// <summary>
        /// One token source is created per view model and its token is passed to every Register
        /// call.
        /// </summary>
        CancellationTokenSource _ct;

        public RegistrationPageViewModel(INavigationService navigationService, IDeviceSizesService deviceSizesService,
            IRegistrationPageVMService vmService, IConfigurationService configurationService) :
            base(navigationService, deviceSizesService, configurationService)
        {
            _vmService = vmService;
            Title = "Registration";
            // The trailing AsyncCommand arguments turn off resuming on the captured context and
            // allow overlapping executions, so the command itself does not block repeated taps.
            RegisterCommand = new AsyncCommand(OnRegister, null, null, false, true );
            BackCommand = new AsyncCommand(OnBack, null, null, false, true );
            CloseCommand = new AsyncCommand(OnClose, null, null, false, true);
            _ct = new CancellationTokenSource();
            RegistrationForm = new RegistrationForm();
        }

        async Task OnRegister()
        {
            // Validation runs before the busy and online wrapper, so an invalid form reports its
            // error even when offline.
            var validation = _vmService.ValidateRegistrationForm(RegistrationForm);
            if (!validation.IsSuccess)
            {
                DisplayToastSafe(validation.ErrorMessage, 3000);
                return;
            }
            await ExecuteIfNotBusyAndOnline(async () =>
            {
                var registrationResponse = await _vmService.Register(RegistrationForm, _ct.Token);
                if (!registrationResponse.IsSuccess)
                {
                    DisplayToastSafe(registrationResponse.ErrorMessage, 3000);
                    return;
                }
                // Resetting the stack means Back cannot return here; the status page gets the page
                // title plus two localized messages looked up by key.
                NavigationService.NavigateAndResetStack("LoginPage/StatusPage", new NavigationParameters() {
                    { "Title", Title },
                    { "TopMessage", StringDictionary["uspjesno_ste_se_registrirali"] },
                    { "BottomMessage", StringDictionary["da_bi_zavrsili_proces_registracije_morate_kliknuti_na_aktivacijski_link"] }
                    } );
            });
        }

        async Task OnClose()
        {
            await NavigationService.GoBackAsync();
        }

        async Task OnBack()
        {
            await NavigationService.GoBackAsync();
        }
    }
}
