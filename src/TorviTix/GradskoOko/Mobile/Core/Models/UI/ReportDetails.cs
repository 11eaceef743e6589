/*
 * Bindable details of a new case: subject, description, the group, classification and object lists
 * to choose from, and the chosen Ids. Choices are held as Ids, and SelectedObject looks the object
 * Id up in the current Objects list each time it is read.
 */
using TorviTix.GradskoOko.Mobile.Core.Models.Api;
using Prism.Mvvm;
using TorviTix.GradskoOko.Mobile.Core.Models;
using System.Collections.Generic;
using System.Linq;

namespace TorviTix.GradskoOko.Mobile.Core.Models.UI {
    public class ReportDetails : BindableBase, IReportDetails {
        /// <summary>
        /// Strings and lists start empty rather than null; the Ids start at 0, which Report sends
        /// as no classification.
        /// </summary>
        string _subject = string.Empty;
        string _description = string.Empty;
        List<ClassificationModel> _classifications = new List<ClassificationModel>();
        List<GroupModel> _groups = new List<GroupModel> ();
        List<ObjectModel> _objects = new List<ObjectModel>();
        int _selectedClassificationId = default;
        int _selectedGroupId = default;
        int _selectedObjectId = default;
        bool _shouldLocate = default;

        /// <summary>
        /// Returns null when no object has the selected Id and throws if two share it. Bindings are
        /// not notified when SelectedObjectId or Objects change.
        /// </summary>
        public ObjectModel SelectedObject => _objects.SingleOrDefault(o => o.Id == _selectedObjectId);

        public string Subject { get => _subject; set => SetProperty(ref _subject, value); }
        public string Description { get => _description; set => SetProperty(ref _description, value); }

        /// <summary>
        /// Replacing a list notifies bindings, but adding or removing items does not, since List
        /// raises no change events.
        /// </summary>
        public List<ClassificationModel> Classifications { get => _classifications; set => SetProperty(ref _classifications, value); }
        public int SelectedClassificationId { get => _selectedClassificationId; set => SetProperty(ref _selectedClassificationId, value); }

        public List<GroupModel> Groups { get => _groups; set => SetProperty(ref _groups, value); }
        public int SelectedGroupId { get => _selectedGroupId; set => SetProperty(ref _selectedGroupId, value); }

        public List<ObjectModel> Objects { get => _objects; set => SetProperty(ref _objects, value); }
        public int SelectedObjectId { get => _selectedObjectId; set => SetProperty(ref _selectedObjectId, value); }

        public bool ShouldLocate { get => _shouldLocate; set => SetProperty(ref _shouldLocate, value); }
    }
}
