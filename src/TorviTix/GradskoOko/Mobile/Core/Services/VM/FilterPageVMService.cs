/*
 * Caches the filter page's group, status and per-group classification lists in this instance after
 * the first successful fetch. Later calls return the same arrays without a server call. A failed
 * fetch is not cached, so the next call retries. ClearCacheIfNeeded(true) drops everything so that
 * the next calls refetch.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using TorviTix.GradskoOko.Mobile.Core.Interfaces.Infrastructure;
using TorviTix.GradskoOko.Mobile.Core.Interfaces.VM;
using TorviTix.GradskoOko.Mobile.Core.Models.UI;

namespace TorviTix.GradskoOko.Mobile.Core.Services.VM
{
    /// <summary>
    /// Loads the filter's lists with the "choose" entry first and keeps them until the cache is
    /// cleared.
    /// </summary>
    public class FilterPageVMService : IFilterPageVMService
    {
        private readonly IGradskoOkoApi _gradskoOkoApi;
        /// <summary>
        /// One classification array per groupId, filled on first request for that group.
        /// </summary>
        private readonly Dictionary<int, ClassificationModel[]> _classifications = new Dictionary<int, ClassificationModel[]>();
        /// <summary>
        /// A null field means the list has not been loaded yet.
        /// </summary>
        private GroupModel[] _groups;
        private StatusModel[] _statuses;

        public FilterPageVMService(IGradskoOkoApi gradskoOkoApi)
        {
            _gradskoOkoApi = gradskoOkoApi;
        }

        public async Task<ServiceResponse<GroupModel[]>> GetGroups(CancellationToken ct)
        {
            if (_groups == null)
            {
                var response = await _gradskoOkoApi.GroupList(ct);
                if (!response.IsSuccess)
                    return ServiceResponse<GroupModel[]>.CreateFailed(Strings.StringDictionary["nije_moguce_dohvatiti_grupe"]);

                // Prepend puts the no-choice entry at index 0, before the server's groups.
                _groups = response.Data.Select(GroupModel.ToUiModel).Prepend(GroupModel.NoChoiceGroupModel).ToArray();
            }

            return ServiceResponse<GroupModel[]>.CreateSuccess(_groups);
        }

        public async Task<ServiceResponse<StatusModel[]>> GetStatuses(CancellationToken ct)
        {
            if (_statuses == null)
            {
                var response = await _gradskoOkoApi.GetStatuses(ct);
                if (!response.IsSuccess)
                    return ServiceResponse<StatusModel[]>.CreateFailed(Strings.StringDictionary["nije_moguce_dohvatiti_statuse"]);

                // As with groups, the no-choice status is first.
                _statuses = response.Data.Select(StatusModel.ToUiModel).Prepend(StatusModel.NoChoiceStatusModel).ToArray();
            }

            return ServiceResponse<StatusModel[]>.CreateSuccess(_statuses);
        }

        public async Task<ServiceResponse<ClassificationModel[]>> GetClassifications(int groupId, CancellationToken ct)
        {
            if (!_classifications.TryGetValue(groupId, out var classifications))
            {
                // Two calls for the same group that overlap before either stores its result both
                // fetch; the later one overwrites the cache entry.
                var response = await _gradskoOkoApi.ClassificationList(groupId, ct);
                if (!response.IsSuccess)
                    return ServiceResponse<ClassificationModel[]>.CreateFailed(Strings.StringDictionary["nije_moguce_dohvatiti_klasifikacije"]);

                classifications = response.Data.Select(ClassificationModel.ToUiModel).Prepend(ClassificationModel.NoChoiceClassificationModel).ToArray();
                // Cached only after a successful fetch.
                _classifications[groupId] = classifications;
            }

            return ServiceResponse<ClassificationModel[]>.CreateSuccess(classifications);
        }

        /// <summary>
        /// Only a forced clear empties the cache; logout forces it.
        /// </summary>
        public void ClearCacheIfNeeded(bool force)
        {
            // Without force the call does nothing, so every cached list stays.
            if (!force)
            {
                return;
            }

            _groups = null;
            _statuses = null;
            _classifications.Clear();
        }
    }
}
