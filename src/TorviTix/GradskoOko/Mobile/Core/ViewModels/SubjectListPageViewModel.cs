/*
 * Loads cases through ISubjectListPageVMService on every navigation to the page and on refresh. It
 * keeps the current filter, hands FilterPage a copy, and opens SubjectPage for a tapped case. The
 * filter that comes back as a navigation parameter replaces Filter before the reload that follows,
 * so the reload uses it. Sorting depends on SelectedItem: while it is null the server's order is
 * kept. Loads go through ExecuteIfNotBusyAndOnline, so nothing is requested while offline or while
 * another guarded action runs.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using Prism.Navigation;
using TorviTix.GradskoOko.Mobile.Core.Extensions;
using TorviTix.GradskoOko.Mobile.Core.Interfaces;
using TorviTix.GradskoOko.Mobile.Core.Interfaces.VM;
using TorviTix.GradskoOko.Mobile.Core.Models.UI;
using Xamarin.CommunityToolkit.ObjectModel;

namespace TorviTix.GradskoOko.Mobile.Core.ViewModels
{
    /// <summary>
    /// The user's reports through MyCases, narrowed by the filter form and, once the sort is
    /// chosen, ordered by the time of the last change.
    /// </summary>
    public class SubjectListPageViewModel : ViewModelBase
    {
        private readonly ISubjectListPageVMService _vmService;
        /// <summary>
        /// Its token is passed to every MyCases call this view model makes.
        /// </summary>
        private readonly CancellationTokenSource _ct = new CancellationTokenSource();

        /// <summary>
        /// Starts from FilterForm.GetDefaultFilter and is replaced only when FilterPage returns a
        /// non-null filter.
        /// </summary>
        private FilterForm _filter = FilterForm.GetDefaultFilter();
        private IList<CaseDetailsResponse> _cases;
        private object _selectedItem;

        public IList<CaseDetailsResponse> Cases
        {
            get => _cases;
            set => SetProperty(ref _cases, value);
        }

        public FilterForm Filter
        {
            get => _filter;
            // A new filter also raises IsFilterIconVisible, because that property is computed and
            // has no setter to raise it.
            set => SetProperty(ref _filter, value, () => RaisePropertyChanged(nameof(IsFilterIconVisible)));
        }

        /// <summary>
        /// The filter mark shows while the filter differs from the default one.
        /// </summary>
        public bool IsFilterIconVisible => !Filter.IsDefault;

        public object SelectedItem
        {
            get => _selectedItem;
            set => SetProperty(ref _selectedItem, value);
        }

        public ICommand BackCommand { get; }
        public ICommand FilterCommand { get; }
        public ICommand RefreshCommand { get; }
        public ICommand OnItemSelectedCommand { get; }
        public ICommand ItemSelectedCommand { get; }

        public SubjectListPageViewModel(INavigationService navigationService, IDeviceSizesService deviceSizesService, IConfigurationService configurationService, ISubjectListPageVMService vmService)
            : base(navigationService, deviceSizesService, configurationService)
        {
            _vmService = vmService;
            Title = "Subject list page";

            BackCommand = CommandFactory.Create(async () => await NavigationService.GoBackAsync());
            // FilterPage receives Filter.GetCopy() rather than Filter itself; its result comes
            // back through OnNavigatedTo under the same "Filter" key.
            FilterCommand = CommandFactory.Create(async () => await NavigationService.NavigateAsync("FilterPage", new NavigationParameters { { "Filter", Filter.GetCopy() } }));
            RefreshCommand = CommandFactory.Create(LoadCases);
            // Re-sorts the list already loaded without calling the server; this is how a new
            // SelectedItem takes effect.
            OnItemSelectedCommand = CommandFactory.Create(() => Cases = Sort(Cases));
            ItemSelectedCommand = CommandFactory.Create<CaseDetailsResponse>(OnCaseSelected);
        }

        /// <summary>
        /// Every arrival reloads the list: a filter returned by FilterPage is applied first, and a
        /// case changed on SubjectPage shows its new status.
        /// </summary>
        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);

            // A missing or null filter keeps the current one.
            if (parameters.TryGetValue("Filter", out FilterForm filter) && filter != null)
            {
                Filter = filter;
            }

            // Not awaited; FireAndForgetSafeAsync receives this view model, which is an
            // IErrorHandler through ViewModelBase.
            LoadCases().FireAndForgetSafeAsync(this);
        }

        private async Task LoadCases()
        {
            await ExecuteIfNotBusyAndOnline(async () =>
            {
                var response = await _vmService.MyCases(Filter, _ct.Token);
                if (!response.IsSuccess)
                {
                    DisplayToastSafe(response.ErrorMessage);
                    return;
                }

                // Every fresh load is sorted, so the chosen order survives refreshes and filter
                // changes.
                Cases = Sort(response.Data);
            }, nameof(LoadCases));
        }

        private IList<CaseDetailsResponse> Sort(IEnumerable<CaseDetailsResponse> cases)
        {
            // A null list stays null, and with no SelectedItem the server's order is kept and only
            // copied into a list.
            if (cases == null || SelectedItem == null)
            {
                return cases?.ToList();
            }

            // A case whose Modified is null is ordered by its Date instead. Both are strings
            // parsed with DateTime.Parse under the current culture.
            return cases.OrderByDescending(c => System.DateTime.Parse(c.Modified ?? c.Date)).ToList();
        }

        private void OnCaseSelected(CaseDetailsResponse subject)
        {
            // The case is passed under the key "CaseDetailsResponse", which
            // SubjectPageViewModel.Initialize reads.
            NavigationService.NavigateAsync("SubjectPage", new NavigationParameters { { nameof(CaseDetailsResponse), subject } }).FireAndForgetSafeAsync(this);
        }
    }
}
