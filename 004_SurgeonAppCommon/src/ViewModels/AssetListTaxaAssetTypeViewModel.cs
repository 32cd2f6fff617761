/*
 * Loads the asset groups for one taxa and an optional asset group, and can also load the base
 * class's curated collections. Init must run before RefreshData, because it sets the view type,
 * taxa and group that the fetch uses. RefreshData reuses an unfinished fetch, and results reach
 * the view through Items and the busy and empty subjects.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Linq;
using Lorlatro.Common.Models;
using SurgeonApp.Common.Helpers;
using Lorlatro.Common.Helpers;
using System;
using Lorlatro.Common.Interfaces;
using SurgeonApp.Common.Managers;
using System.Reactive.Subjects;

namespace SurgeonApp.Common.ViewModels
{
    public class AssetListTaxaAssetTypeViewModel : BaseListWithCollectionViewModel<AssetGroup>
    {

        public AssetListTaxaAssetTypeViewModel(IDevice device) : base(device)
        {
            SupportsFilter = true;
        }

        public void Init(ViewType type, Taxa taxa, AssetGroup assetGroup)
        {
            InitType(type);
            Taxa = taxa;
            AssetType = assetGroup;
            Items = new List<AssetGroup>();
        }

        #region implemented abstract members of ListViewModelBase

        Task refreshTask;

        /// <summary>
        /// Refreshes the data.
        /// </summary>
        public override Task RefreshData()
        {
            // The collections fetch runs on its own guarded task in the base class and is not
            // awaited here; only the asset group task is returned.
            if (ShowCollections)
            {
                base.RefreshData();
            }

			if(refreshTask?.IsCompleted ?? true)
			{
				refreshTask = refreshData();
			}
			return refreshTask;
        }

		async Task refreshData()
		{

            mIsBusySubject.OnNext(true);

			// When a group is chosen the limit is int.MaxValue; otherwise 10 is passed as the
			// limit argument.
			var response = await AssetManager.Shared.GetAssetGroupsAsync(Taxa, AssetType, ViewType, (AssetType != null) ? int.MaxValue : 10).ConfigureAwait(false);

			if (response.HasError || response.ResponseObject == null)
			{
                mIsBusySubject.OnNext(false);
				mIsListEmptySubject.OnNext(true);
				return;
			}

			var assetGroupList = response.ResponseObject;

            int itemCount = assetGroupList.Sum(x => x.Items.Count);
            
            mIsListEmptySubject.OnNext(itemCount == 0);

			// Empty groups still count as a result when another group has items. Groups holding 3
			// and 0 items give 3, so the whole list, empty group included, is shown. Groups
			// holding 0 and 0 give 0, and Items becomes null, which the base setter also reports
			// as empty.
			if (itemCount == 0)
            {
                Items = null;
            }
            else
            {
                Items = assetGroupList;
            }

            mIsBusySubject.OnNext(false);
           
        }

        #endregion
    }
}
