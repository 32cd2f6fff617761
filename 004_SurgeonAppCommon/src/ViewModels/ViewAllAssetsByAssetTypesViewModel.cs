/*
 * Lists asset groups for several asset types, choosing how many items per group to load after
 * first probing how many groups exist. RefreshData makes a request with one item per group, then
 * loadData repeats it with the chosen limit. Busy stays set across both requests, and loadData
 * clears it. A call while a refresh runs returns the running task.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Lorlatro.Common.Helpers;
using Lorlatro.Common.Interfaces;
using Lorlatro.Common.Models;
using SurgeonApp.Common.Managers;

namespace SurgeonApp.Common.ViewModels
{
    public class ViewAllAssetsByAssetTypesViewModel : BaseListViewModel<AssetGroup>
    {
        string[] _assetTypeIds;
        /// <summary>
        /// Localized "view all" text, read once in the constructor and used as the initial
        /// navigation title.
        /// </summary>
        public readonly string DefaultViewAllTitle;
        Task refreshTask;

        public ViewAllAssetsByAssetTypesViewModel(IDevice device) : base(device)
        {
            DefaultViewAllTitle = Device.GetString("VIEW_ALL");
            NavigationTitle = DefaultViewAllTitle;
            SupportsFilter = true;
            ViewType = ViewType.ViewAllAssetsByAssetType;
        }

        public void Init(ViewType type, string[] assetTypeIds)
        {
            InitType(type);
            _assetTypeIds = assetTypeIds;
        }

        public override Task RefreshData()
        {
            if (refreshTask?.IsCompleted ?? true)
                refreshTask = refreshData();

            return refreshTask;
        }

        async Task refreshData()
        {
            mIsBusySubject.OnNext(true);

            var response = await AssetManager.Shared.GetViewAllAssetGroupsAsync(_assetTypeIds, ViewType, 1, true).ConfigureAwait(false);

            if (response.HasError || response.ResponseObject == null)
            {
                mIsBusySubject.OnNext(false);
                mIsListEmptySubject.OnNext(true);
            }
            else if (response.ResponseObject.Count == 1)
            {
                await loadData(Int32.MaxValue).ConfigureAwait(false);
            }
            else
            {
                await loadData(10).ConfigureAwait(false);
            }
        }

        /// <summary>
        /// Shared by both branches. Empty is judged by the total number of items across all groups,
        /// not by the group count.
        /// </summary>
        async Task loadData(int countPerGroup)
        {
            var response = await AssetManager.Shared.GetViewAllAssetGroupsAsync(_assetTypeIds, ViewType, countPerGroup, true).ConfigureAwait(false);

            if (response.HasError || response.ResponseObject == null)
            {
                mIsBusySubject.OnNext(false);
                mIsListEmptySubject.OnNext(true);
            }
            else
            {
                var r = response.ResponseObject;
                var pendingBubbleShowCount = r.Sum(x => x.Items.Count);
                mIsListEmptySubject.OnNext(pendingBubbleShowCount == 0);
                this.Items = r;
                mIsBusySubject.OnNext(false);
            }
        }
    }
}
