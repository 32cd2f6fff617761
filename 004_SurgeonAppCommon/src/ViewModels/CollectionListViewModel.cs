/*
 * Loads curated collections for the current view type, taxa and search text, shows at most ten,
 * and signals whether more exist. RefreshData reuses a load that is still running. Changing
 * SearchString clears Items without reloading, so a caller must call RefreshData afterward.
 */
using System;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Threading.Tasks;
using Lorlatro.Common.Helpers;
using Lorlatro.Common.Interfaces;
using Lorlatro.Common.Models;
using SurgeonApp.Common.Managers;

namespace SurgeonApp.Common.ViewModels
{
	public class CollectionListViewModel : BaseListViewModel<Collection>
	{
		string _searchString;
		Task refreshTask;

		public override string NavigationTitle
		{
			get
			{
				return Device.GetString("COLLECTIONS");
			}
		}

		public IObservable<bool> ShowViewMoreObservable()
		{
			return this.mShowViewMoreSubject.AsObservable();
		}

		/// <summary>
		/// Page size. One extra row is requested so the code can tell whether a "view more" control
		/// is needed.
		/// </summary>
		int numberToDisplay = 10;

		BehaviorSubject<bool> mShowViewMoreSubject = new BehaviorSubject<bool>(false);

		public CollectionListViewModel(IDevice device) : base(device)
		{

		}

		public void Init(ViewType type)
		{
			ViewType = type;
		}

		public string SearchString
		{
			get
			{
				return _searchString;
			}

			set
			{
				// Setting the same text again keeps the current items.
				if (_searchString != value)
				{
					_searchString = value;
					this.Items = null;
				}
			}
		}

		public override Task RefreshData()
		{
			if (refreshTask?.IsCompleted ?? true)
				refreshTask = refreshData();

			return refreshTask;
		}

		async Task refreshData()
		{
			// When filters are loaded, the load stops unless the "ALL" filter or the collections
			// asset-type filter is on. The busy and empty flags are then left as they were.
			if (_assetListFilters != null)
				if(_assetListFilters.AssetTypeFilters.FindAll(a => a.Id == "ALL" && a.On || a.Id == "SURGEON_APP_COLLECTIONS" && a.On).Count == 0)
					return;

			mIsBusySubject.OnNext(true);
			var response = await AssetManager.Shared.GetCuratedCollectionsAsync(null, ViewType, Taxa, SearchString, numberToDisplay + 1, false).ConfigureAwait(false);

			if (response.HasError || response.ResponseObject == null)
			{
				mIsBusySubject.OnNext(false);
				mIsListEmptySubject.OnNext(true);
			}
			else
			{
				var r = response.ResponseObject as System.Collections.Generic.List<Collection>;

				// Example: 11 rows back means more exist, so the flag is true and only the first
				// 10 become Items. 7 rows back gives false and all 7 items.
				mShowViewMoreSubject.OnNext(r.Count > numberToDisplay);
				mIsListEmptySubject.OnNext(r.Count == 0);

				this.Items = r.GetRange(0, r.Count > numberToDisplay ? numberToDisplay : r.Count);
				mIsBusySubject.OnNext(false);
			}
		}
	}
}
