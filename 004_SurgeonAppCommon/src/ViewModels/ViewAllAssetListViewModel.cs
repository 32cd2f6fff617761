/*
 * Loads the "view all" asset groups, filtered only by asset type and view type, and publishes busy
 * and empty states through the inherited subjects. The constructor sets the localized title,
 * enables filtering and starts in the procedure list view. Overlapping RefreshData calls share one
 * running task.
 */
using Lorlatro.Common.Helpers;
using Lorlatro.Common.Interfaces;
using Lorlatro.Common.Models;
using SurgeonApp.Common.Constants;
using SurgeonApp.Common.Managers;
using System;
using System.Linq;
using System.Threading.Tasks;

namespace SurgeonApp.Common.ViewModels
{
    public class ViewAllAssetListViewModel : BaseListWithCollectionViewModel<AssetGroup>
    {
        Task refreshTask;

        public ViewAllAssetListViewModel(IDevice device)
        : base(device)
        {
            NavigationTitle = Device.GetString("VIEW_ALL");

            SupportsFilter = true;
            ViewType = ViewType.ProcedureList;
        }

        public void Init(ViewType type)
        {
        }

        public override Task RefreshData()
        {
            if (ShowCollections)
            {
                // The base refresh is started but not awaited, so collections load alongside the
                // groups below.
                base.RefreshData();
            }

            if (refreshTask?.IsCompleted ?? true)
            {
                refreshTask = refreshData();
            }

            return refreshTask;
        }

        private async Task refreshData()
        {
            mIsBusySubject.OnNext(true);

            // With no AssetType filter, at most 10 assets are requested per call. With a filter,
            // the limit is lifted to int.MaxValue.
            var count = AssetType == null ? 10 : int.MaxValue;

            AsyncResponse<System.Collections.Generic.IList<AssetGroup>> response = await AssetManager.Shared.GetViewAllAssetGroupsAsync(AssetType, ViewType, count).ConfigureAwait(false);

            if (response.HasError || response.ResponseObject == null)
            {
                mIsBusySubject.OnNext(false);
                mIsListEmptySubject.OnNext(true);
                return;
            }

            var results = response.ResponseObject;

            var itemCount = results.Sum(x => x.Items.Count);

            // Items is assigned even when the count is 0, so groups with no items stay in Items
            // while the empty flag is true.
            mIsListEmptySubject.OnNext(itemCount == 0);

            Items = response.ResponseObject;

            mIsBusySubject.OnNext(false);
        }

        /// <summary>
        /// Forwards only viewType and filterType to the base Init, passing false as the third
        /// argument.
        /// </summary>
        public void Init(ViewType viewType, FilterType filterType, Taxa taxa, bool v)
        {
            Init(viewType, filterType, false);

        }
    }
}
