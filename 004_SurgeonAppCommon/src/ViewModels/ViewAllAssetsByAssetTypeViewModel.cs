/*
 * Lists asset groups for one asset type within a given view type. Init records the type, clears
 * any selected group and empties Items. RefreshData then requests the groups and treats the list
 * as empty when the groups hold no items at all.
 */
using System;
using System.Linq;
using System.Reactive.Linq;
using System.Threading.Tasks;
using Lorlatro.Common.Helpers;
using Lorlatro.Common.Interfaces;
using Lorlatro.Common.Models;
using SurgeonApp.Common.Helpers;
using SurgeonApp.Common.Interfaces;
using SurgeonApp.Common.Managers;

namespace SurgeonApp.Common.ViewModels
{
	public class ViewAllAssetsByAssetTypeViewModel : BaseListViewModel<AssetGroup>
	{
		AssetType _assetTypeId;
		AssetGroup assetGroup;
		Task refreshTask;

		public AssetGroup AssetGroup
		{
			get
			{
				return assetGroup;
			}
			// Filtering is offered only while no single group is selected.
			set
			{
				SetProperty(ref assetGroup, value);
				SupportsFilter = AssetGroup == null;
			}
		}

		public ViewAllAssetsByAssetTypeViewModel(IDevice device) : base(device)
		{
			Title = Device.GetString("VIEW_ALL");
			SupportsFilter = true;
			ViewType = ViewType.ViewAllAssetsByAssetType;
		}

		public void Init(ViewType type, AssetType assetTypeId)
		{
			InitType(type);
			_assetTypeId = assetTypeId;
			AssetGroup = null;
			// Emptied so a reused instance does not show the previous type's groups before the
			// next refresh.
			Items = new System.Collections.Generic.List<AssetGroup>();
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
			// With a selected group, at most 10 items are requested; without one there is no limit
			// (int.MaxValue).
			var max = AssetGroup != null ? 10 : int.MaxValue;
			var response = await AssetManager.Shared.GetViewAllAssetGroupsAsync(_assetTypeId, ViewType, max, true).ConfigureAwait(false);
			if (response.HasError || response.ResponseObject == null)
			{
				mIsBusySubject.OnNext(false);
				mIsListEmptySubject.OnNext(true);
			}
			else
			{
				var r = response.ResponseObject as System.Collections.Generic.List<AssetGroup>;
				// Example: three groups holding 0, 0 and 0 items count as empty, even though the
				// list has three rows.
				var pendingBubbleShowCount = r.Sum(x => x.Items.Count);
				mIsListEmptySubject.OnNext(pendingBubbleShowCount == 0);
				Items = r;
				mIsBusySubject.OnNext(false);
			}
		}
	}
}
