/*
 * Lists asset groups for one file type within a view type. RefreshData requests up to 10 items
 * while no group is selected and no limit once one is. It then marks the list empty when the
 * groups hold no items in total.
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
	public class ViewAllAssetsByFileTypeViewModel : BaseListViewModel<AssetGroup>
	{
		string _fileType;
		AssetGroup assetGroup;
		Task refreshTask;

		public AssetGroup AssetGroup
		{
			get
			{
				return assetGroup;
			}
			// Selecting a group turns filtering off; clearing it turns filtering back on.
			set
			{
				SetProperty(ref assetGroup, value);
				SupportsFilter = AssetGroup == null;
			}
		}

		public ViewAllAssetsByFileTypeViewModel(IDevice device) : base(device)
		{
			NavigationTitle = Device.GetString("VIEW_ALL");
			SupportsFilter = true;
			ViewType = ViewType.ViewAllAssetsByFileType;
		}

		public void Init(ViewType type, string fileType)
		{
			InitType(type);
			_fileType = fileType;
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
			// The limit is read at each refresh, so a change to AssetGroup takes effect on the
			// next RefreshData.
			var max = AssetGroup == null ? 10 : int.MaxValue;
			var response = await AssetManager.Shared.GetViewAllAssetsForFileTypeAsync(_fileType, ViewType, max).ConfigureAwait(false);
			if (response.HasError || response.ResponseObject == null)
			{
				mIsBusySubject.OnNext(false);
				mIsListEmptySubject.OnNext(true);
			}
			else
			{
				var r = response.ResponseObject;
				// Empty means no items across all groups, even if group rows were returned.
				var pendingBubbleShowCount = r.Sum(x => x.Items.Count);
				mIsListEmptySubject.OnNext(pendingBubbleShowCount == 0);
				this.Items = r;
				mIsBusySubject.OnNext(false);
			}
		}
	}
}
