/*
 * Loads the asset groups for one taxa and publishes busy and empty states through the inherited
 * subjects. Init must set the view and filter type and the taxa before RefreshData is called.
 * Overlapping refreshes share one running task.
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
    public class TaxaAssetListViewModel : BaseListWithCollectionViewModel<AssetGroup>
    {
        Task refreshTask;

        public TaxaAssetListViewModel(IDevice device)
        : base(device)
        {
            SupportsFilter = true;
            ViewType = ViewType.ProcedureList;
        }

        public void Init(Taxa taxa, ViewType viewType, FilterType filterType)
        {
            base.Init(viewType, filterType);
            
            Taxa = taxa;
        }

        public override Task RefreshData()
        {
            if (ShowCollections)
            {
                // The base refresh is started but not awaited, so collections load alongside the
                // groups below.
                base.RefreshData();
            }

            // A refresh already running is returned instead of starting a second request.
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
            AsyncResponse<System.Collections.Generic.IList<AssetGroup>> response = await AssetManager.Shared.GetAssetGroupsAsync(Taxa, AssetType, ViewType, AssetType == null ? 10 : int.MaxValue).ConfigureAwait(false);

            if (response.HasError || response.ResponseObject == null)
            {
                mIsBusySubject.OnNext(false);
                mIsListEmptySubject.OnNext(true);
                return;
            }

            var results = response.ResponseObject;
            
            // Counts items across all groups. For example, groups holding 3 and 0 items give 3, so
            // Items keeps both groups, while groups holding 0 and 0 give 0, so Items becomes null.
            var itemCount = results.Sum(x => x.Items.Count);

            mIsListEmptySubject.OnNext(itemCount == 0);

            if (itemCount == 0)
            {
                Items = null;
            }
            else
            {
                Items = response.ResponseObject;
            }

            mIsBusySubject.OnNext(false);
        }
    }
}
