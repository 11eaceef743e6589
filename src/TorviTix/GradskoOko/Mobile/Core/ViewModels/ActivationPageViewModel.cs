/*
 * Drives the activation screen. Each time the page is navigated to, and whenever connectivity
 * comes back, it fetches the tenant list through the activation service. The user then picks a
 * tenant and, for a tenant with Id 0, types a code. The activate command validates these inputs
 * and calls the service with either the typed code or the tenant's own code; on success it resets
 * navigation to the login page. A single cancellation token source, created in the constructor,
 * supplies the token for every service call, and leaving the page clears the form.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using Xamarin.CommunityToolkit.ObjectModel;
using Prism.Events;
using Prism.Navigation;
using TorviTix.GradskoOko.Mobile.Core.Events;
using TorviTix.GradskoOko.Mobile.Core.Exceptions;
using TorviTix.GradskoOko.Mobile.Core.Interfaces;
using TorviTix.GradskoOko.Mobile.Core.Interfaces.VM;
using TorviTix.GradskoOko.Mobile.Core.Extensions;
using TorviTix.GradskoOko.Mobile.Core.Models.UI;
using static TorviTix.GradskoOko.Mobile.Core.Strings;
using TorviTix.GradskoOko.Mobile.Core.Views;

namespace TorviTix.GradskoOko.Mobile.Core.ViewModels
{
    public class ActivationPageViewModel : ViewModelBase
    {
        private readonly IActivationPageVMService _vmService;
        private readonly IEventAggregator _eventAggregator;

        private List<TenantResponse> _tenants;
        /// <summary>
        /// Created once in the constructor and not replaced here; its token goes to both the tenant
        /// fetch and the activation call.
        /// </summary>
        private CancellationTokenSource _ct;

        private bool _isEntryVisible;
        private bool _isContentVisible;

        private TenantResponse _selectedTenant;
        private string _activationCode;

        public List<TenantResponse> Tenants
        {
            get => _tenants;
            set => SetProperty(ref _tenants, value);
        }

        public bool IsEntryVisible
        {
            get => _isEntryVisible;
            set => SetProperty(ref _isEntryVisible, value);
        }

        public TenantResponse SelectedTenant
        {
            get => _selectedTenant;
            // Passing OnTenantSelected as the change callback keeps IsEntryVisible in step with
            // each new selection.
            set => SetProperty(ref _selectedTenant, value, OnTenantSelected);
        }

        public string ActivationCode
        {
            get => _activationCode;
            set => SetProperty(ref _activationCode, value);
        }

        public bool IsContentVisible
        {
            get => _isContentVisible;
            set => SetProperty(ref _isContentVisible, value);
        }

        public ICommand OnActivateCommand { get; }

        public ActivationPageViewModel(INavigationService navigationService, IActivationPageVMService activationPageVmService, IDeviceSizesService deviceSizesService, IEventAggregator eventAggregator, IConfigurationService configurationService) :
            base(navigationService, deviceSizesService, configurationService)
        {
            _vmService = activationPageVmService;
            _eventAggregator = eventAggregator;

            _ct = new CancellationTokenSource();

            OnActivateCommand = new AsyncCommand(OnActivate);

            // This subscription reloads tenants when the connection returns, even if no new
            // navigation happens.
            _eventAggregator.GetEvent<ConnectivityChanged>().Subscribe(OnConnectivityChangedEvent);
        }

        private void OnConnectivityChangedEvent(bool isConnected)
        {
            if (!isConnected)
            {
                // Losing the connection triggers nothing; only a change to connected reloads the
                // list.
                return;
            }

            LoadTenants().FireAndForgetSafeAsync();
        }

        public override void Initialize(INavigationParameters parameters)
        {
            base.Initialize(parameters);

            // Content stays hidden until LoadTenants has finished its first attempt.
            IsContentVisible = false;
        }

        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);

            LoadTenants().FireAndForgetSafeAsync();
        }

        private async Task LoadTenants()
        {
            await ExecuteIfNotBusy(async () =>
            {
                var tenantsResult = await _vmService.FetchTenants(_ct.Token);

                if (!tenantsResult.IsSuccess)
                {
                    // On failure the list becomes empty, so the picker shows no stale tenants, and
                    // a toast is shown for 3000 ms.
                    Tenants = new List<TenantResponse>();
                    DisplayToastSafe(StringDictionary["nije_moguce_dohvatiti_gradove_molimo_pokusajte_ponovno"], 3000);
                    return;
                }

                Tenants = tenantsResult.Data.ToList();
            }, nameof(LoadTenants));

            // This runs after the fetch whether it succeeded or failed, so the page is shown even
            // with an empty tenant list.
            IsContentVisible = true;
        }

        public override void OnNavigatedFrom(INavigationParameters parameters)
        {
            base.OnNavigatedFrom(parameters);

            // Clearing the selection, the entry visibility and the typed code means a return to
            // this page starts from a blank form.
            SelectedTenant = null;
            IsEntryVisible = false;
            ActivationCode = string.Empty;
        }

        private void OnTenantSelected()
        {
            // Id 0 marks the tenant whose code must be typed. With no selection, null is compared
            // with 0, which is false, so the entry stays hidden.
            IsEntryVisible = SelectedTenant?.Id == 0;
        }

        private async Task OnActivate()
        {
            // Validation runs before ExecuteIfNotBusy, so an invalid form only shows a toast.
            var (isValid, errorMessage) = ValidateInputs();

            if (!isValid)
            {
                DisplayToastSafe(errorMessage, 3000);
                return;
            }

            await ExecuteIfNotBusy(async () =>
            {
                await ActivateTenantAndNavigateNext(SelectedTenant.Id);
            }, nameof(OnActivate));
        }

        private async Task ActivateTenantAndNavigateNext(int tenantId)
        {
            // When the entry is visible (tenant Id 0), the typed code is sent; otherwise the
            // selected tenant's own ActivationCode is used.
            var activationCode = IsEntryVisible ? ActivationCode : SelectedTenant.ActivationCode;

            var activationResult = await _vmService.Activate(tenantId, activationCode, _ct.Token);

            if (!activationResult.IsSuccess)
            {
                // Throwing instead of returning means the navigation below runs only after a
                // successful activation.
                throw new ActivationException("Activation failed");
            }

            // Resetting the stack leaves LoginPage as the only page, so going back cannot return
            // to activation.
            NavigationService.NavigateAndResetStack("LoginPage");
        }

        private (bool isValid, string errorMessage) ValidateInputs()
        {
            if (SelectedTenant == null)
            {
                return (false, StringDictionary["molim_odaberite_grad"]);
            }

            // Only tenant Id 0 needs a typed code; other tenants supply their own.
            if (SelectedTenant.Id == 0 &&
                string.IsNullOrEmpty(ActivationCode))
            {
                return (false, StringDictionary["please_enter_activation_code"]);
            }

            return (true, string.Empty);
        }

    }
}
