/*
 * Bindable filter state for case lists: a date range, group, classification, status and a resolved
 * flag, each raising change notifications through SetProperty. The static constructor builds one
 * default instance from GetDefaultFilter once, and IsDefault compares against it. The constructor
 * is private, so new instances come from GetDefaultFilter or GetCopy.
 */
using System;
using Newtonsoft.Json;
using Prism.Mvvm;

namespace TorviTix.GradskoOko.Mobile.Core.Models.UI {
    public class FilterForm : BindableBase {
        private DateTime? _startDate;
        private DateTime? _endDate;
        private GroupModel _group;
        private ClassificationModel _classification;
        private StatusModel _status;
        private bool _resolved;

        private static readonly FilterForm FilterFormForDefaultComparison;

        private FilterForm() { }

        public DateTime? StartDate { get => _startDate; set => SetProperty(ref _startDate, value); }
        public DateTime? EndDate { get => _endDate; set => SetProperty(ref _endDate, value); }
        public GroupModel Group { get => _group; set => SetProperty(ref _group, value); }
        public ClassificationModel Classification { get => _classification; set => SetProperty(ref _classification, value); }
        public StatusModel Status { get => _status; set => SetProperty(ref _status, value); }
        public bool Resolved { get => _resolved; set => SetProperty(ref _resolved, value); }

        /// <summary>
        /// Compares selections by Id. A null Group, Classification or Status gives a null Id, which
        /// does not equal the placeholders' Id 0, so the form then does not count as default; dates
        /// must both be null, as in the default.
        /// </summary>
        public bool IsDefault => (StartDate == FilterFormForDefaultComparison.StartDate) &&
                                (EndDate == FilterFormForDefaultComparison.EndDate) &&
                                (Group?.Id == FilterFormForDefaultComparison.Group.Id) &&
                                (Classification?.Id == FilterFormForDefaultComparison.Classification.Id) &&
                                (Resolved == FilterFormForDefaultComparison.Resolved) &&
                                (Status?.Id == FilterFormForDefaultComparison.Status.Id);

        static FilterForm() {
            FilterFormForDefaultComparison = GetDefaultFilter();
        }

        public FilterForm GetCopy() {
            // Deep copies through a JSON round trip, so the copy gets new Group, Classification
            // and Status objects that still equal the originals by Id.
            return JsonConvert.DeserializeObject<FilterForm>(JsonConvert.SerializeObject(this));
        }

        public static FilterForm GetDefaultFilter() {
            // Resolved starts true, and each selection starts at its Id 0 placeholder.
            return new FilterForm {
                Status = StatusModel.NoChoiceStatusModel,
                Group = GroupModel.NoChoiceGroupModel,
                Classification = ClassificationModel.NoChoiceClassificationModel,
                Resolved = true
            };
        }
    }
}
