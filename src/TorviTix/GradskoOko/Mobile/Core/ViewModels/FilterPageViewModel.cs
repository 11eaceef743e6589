/*
 * Lets the user choose a group, classification and status for a form received under the "Filter"
 * navigation parameter, then returns the edited form under the same key. LoadData starts the group
 * and status requests and meanwhile loads classifications for the form's group. It then fills the
 * lists, keeping each earlier choice whose Id is still present. The FilterForm setter keeps a
 * PropertyChanged handler on the current form, so a group change reloads classifications. Close
 * restores the copy taken on load, Clear returns a default form, and Filter returns the working
 * form.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using TorviTix.GradskoOko.Mobile.Core.Extensions;
using TorviTix.GradskoOko.Mobile.Core.Interfaces;
using TorviTix.GradskoOko.Mobile.Core.Interfaces.VM;
using TorviTix.GradskoOko.Mobile.Core.Models.UI;
using Prism.Navigation;
using Xamarin.CommunityToolkit.ObjectModel;
using Xamarin.Forms;

namespace TorviTix.GradskoOko.Mobile.Core.ViewModels
{
    /// <summary>
    /// FilterPageViewModel
    /// </summary>
    public class FilterPageViewModel : ViewModelBase
    {
        private readonly IFilterPageVMService _vmService;
        private CancellationTokenSource _ct;
        /// <summary>
        /// The close command restores this form. LoadData keeps a copy of the incoming form, so
        /// edits to the working form never reach it.
        /// </summary>
        private FilterForm _oldFilterForm;

        private IList<GroupModel> _groups;
        /// <summary>
        /// Groups
        /// </summary>
        public IList<GroupModel> Groups
        {
            get => _groups;
            set => SetProperty(ref _groups, value);
        }

        private IList<ClassificationModel> _classifications;
        /// <summary>
        /// Classifications
        /// </summary>
        public IList<ClassificationModel> Classifications
        {
            get => _classifications;
            set => SetProperty(ref _classifications, value);
        }

        private IList<StatusModel> _statuses;
        /// <summary>
        /// Statuses
        /// </summary>
        public IList<StatusModel> Statuses
        {
            get => _statuses;
            set => SetProperty(ref _statuses, value);
        }

        private FilterForm _filterForm;
        /// <summary>
        /// FilterForm
        /// </summary>
        public FilterForm FilterForm
        {
            get => _filterForm;
            // Detaches the handler from the outgoing form before storing the new one, so a form
            // never holds two handlers; reassigning the same form detaches and reattaches it. A
            // null value is replaced by a default form, so after the setter _filterForm is not
            // null and carries the handler.
            set
            {
                if (_filterForm is not null)
                {
                    _filterForm.PropertyChanged -= OnFilterFormChanged;
                }
                SetProperty(ref _filterForm, value);
                if (value is null)
                {
                    _filterForm = FilterForm.GetDefaultFilter();
                }
                _filterForm.PropertyChanged += OnFilterFormChanged;
            }
        }

        public ICommand CloseCommand { get; }
        public ICommand ClearCommand { get; }
        public ICommand FilterCommand { get; }
        public ICommand GroupSelectedCommand { get; }

        public FilterPageViewModel(INavigationService navigationService, IDeviceSizesService deviceSizesService, IFilterPageVMService vmService, IConfigurationService configurationService) : base(navigationService, deviceSizesService, configurationService)
        {
            _vmService = vmService;
            _ct = new CancellationTokenSource();

            CloseCommand = CommandFactory.Create(OnClose);
            ClearCommand = CommandFactory.Create(OnClear);
            FilterCommand = CommandFactory.Create(OnFilter);
            GroupSelectedCommand = CommandFactory.Create(OnGroupSelected);
        }

        /// <summary>
        /// Initialize
        /// </summary>
        /// <param name="parameters"></param>
        public override void Initialize(INavigationParameters parameters)
        {
            base.Initialize(parameters);
            LoadData(parameters).FireAndForgetSafeAsync();
        }

        public override void OnNavigatedFrom(INavigationParameters parameters)
        {
            base.OnNavigatedFrom(parameters);

            // Leaving the page detaches the handler, so later group changes on this form no longer
            // load classifications here.
            if (FilterForm is not null)
            {
                FilterForm.PropertyChanged -= OnFilterFormChanged;
            }
        }

        private async Task OnClose()
        {
            // Puts back the copy taken in LoadData, dropping the edits; if no copy exists yet, the
            // setter turns the null into a default form.
            FilterForm = _oldFilterForm;
            await NavigationService.GoBackAsync();
        }

        private async Task OnClear()
        {
            FilterForm = FilterForm.GetDefaultFilter();
            await OnFilter();
        }

        private async Task OnFilter()
        {
            var navParams = new NavigationParameters
            {
                { "Filter", FilterForm }
            };
            // The form is already in the parameters; setting null detaches this view model's
            // handler from the returned form and leaves a default in its place, so later edits to
            // the returned form do not call OnGroupSelected here.
            FilterForm = null;
            await NavigationService.GoBackAsync(navParams);
        }

        private async Task LoadData(INavigationParameters parameters)
        {
            await ExecuteIfNotBusy(async () =>
            {
                // A missing or null "Filter" starts from a default form. Otherwise the caller's
                // form instance is edited directly, so a copy is kept for Close to restore the
                // original values.
                if (parameters.TryGetValue<FilterForm>("Filter", out var filter) && filter is not null)
                {
                    _oldFilterForm = filter.GetCopy();
                    FilterForm = filter;
                }
                else
                {
                    _oldFilterForm = FilterForm.GetDefaultFilter();
                    FilterForm = FilterForm.GetDefaultFilter();
                }

                // The group and status requests are started but not awaited, so they run while
                // OnGroupSelected fetches classifications for the form's group (Id 0 when it has
                // none).
                var groupResponse = _vmService.GetGroups(_ct.Token);
                var statusResponse = _vmService.GetStatuses(_ct.Token);

                await OnGroupSelected();

                await Task.WhenAll(groupResponse, statusResponse);

                HandleGroupResponse(groupResponse.Result);
                HandleStatusResponse(statusResponse.Result);

                if (filter is not null)
                {
                    PopulateFilter(filter);
                }
            }, nameof(LoadData));
        }

        private void HandleStatusResponse(ServiceResponse<StatusModel[]> statusResponse)
        {
            // Null or empty data keeps the current list and choice and only shows a toast.
            // Otherwise the status with the earlier Id is picked again from the new list, for
            // example a selected Id 4 missing from the new data falls back to the first status.
            if (statusResponse.Data?.Length > 0)
            {
                var selected = FilterForm.Status;
                Statuses = statusResponse.Data;
                FilterForm.Status = statusResponse.Data.FirstOrDefault(x => x.Id == selected?.Id) ?? Statuses.First();
            }
            else
            {
                DisplayToastSafe(Strings.StringDictionary["nije_moguce_dohvatiti_statuse"], 3000);
            }
        }

        private void HandleGroupResponse(ServiceResponse<GroupModel[]> groupResponse)
        {
            // Same rule as for statuses: the group matching the earlier Id is kept, else the first
            // group; null or empty data leaves Groups untouched.
            if (groupResponse.Data?.Length > 0)
            {
                var selected = FilterForm.Group;
                Groups = groupResponse.Data;
                FilterForm.Group = groupResponse.Data.FirstOrDefault(x => x.Id == selected?.Id) ?? Groups.First();
            }
            else
            {
                DisplayToastSafe(Strings.StringDictionary["nije_moguce_dohvatiti_grupe"], 3000);
            }
        }

        /// <summary>
        /// An async void handler has no task for a caller to observe, so failures are reported
        /// here. Only a change of Group to a non-null value reloads classifications.
        /// </summary>
        private async void OnFilterFormChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            try
            {
                if (e.PropertyName == nameof(FilterForm.Group))
                {
                    if (FilterForm.Group != null)
                    {
                        await OnGroupSelected();
                    }
                }
            }
            catch (Exception err)
            {
                err.Report(typeof(FilterPageViewModel), "Failed");
            }
        }

        private async Task OnGroupSelected()
        {
            var selected = FilterForm.Classification;
            var classResponse = await _vmService.GetClassifications(FilterForm?.Group?.Id ?? 0, _ct.Token);
            // A failure or an empty array keeps the previous classifications and only shows a toast.
            if (!(classResponse.Data?.Length > 0))
            {
                DisplayToastSafe(Strings.StringDictionary["nije_moguce_dohvatiti_klasifikacije"], 3000);
            }
            else
            {
                Classifications = classResponse.Data;
            }

            // Runs even when the request failed, re-picking from the previous list; with a
            // selected Id 7 and a list holding Ids 3 and 9 the choice becomes the Id 3 entry.
            if (FilterForm is not null && Classifications?.Count > 0)
            {
                FilterForm.Classification = Classifications.FirstOrDefault(x => x.Id == selected?.Id) ?? Classifications.First();
            }
        }

        private void PopulateFilter(FilterForm filter)
        {
            if (filter.Group != null && filter.Group.Id != 0)
            {
                OnGroupSelected().FireAndForgetSafeAsync();
            }
        }
    }
}
