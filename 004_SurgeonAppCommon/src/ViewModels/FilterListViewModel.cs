/*
 * Holds the filter options (asset types, locales, taxa) for one filter type and view type, and
 * applies single toggles through the asset manager. RefreshData loads the filters and publishes
 * them through AssetListFilters. Each Update method needs that load first because it reads the
 * current lists. A successful update marks FilterChanged, logs an analytics event and republishes
 * the same filters object; a failed one reloads the filters. Busy state is pushed around every
 * request.
 */
using System;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Threading.Tasks;
using Lorlatro.Common.Helpers;
using Lorlatro.Common.Interfaces;
using Lorlatro.Common.Models;
using SurgeonApp.Common.Constants;
using SurgeonApp.Common.Interfaces;
using SurgeonApp.Common.Managers;

namespace SurgeonApp.Common.ViewModels
{
	public class FilterListViewModel : BaseViewModel
	{
		/// <summary>
		/// Fixed at construction; together with ViewType it selects which filter set RefreshData
		/// requests.
		/// </summary>
		FilterType FilterType;

		/// <summary>
		/// Becomes true after any successful update; nothing in this class sets it back to false.
		/// </summary>
		public bool FilterChanged
		{
			get;
			private set;
		}

		ViewType viewType;

		public ViewType ViewType
		{
			get
			{
				return viewType;
			}
			private set
			{
				viewType = value;
			}
		}


		ExpandedMode expandMode;

		public ExpandedMode ExpandMode
		{
			get
			{
				return expandMode;
			}
			set
			{
				expandMode = value;
			}
		}

		/// <summary>
		/// Holds null until the first successful load.
		/// </summary>
		protected BehaviorSubject<AssetListFilters> mAssetListFilterSubject2 { get; private set; } = new BehaviorSubject<AssetListFilters>(null);

		/// <summary>
		/// Resolves the shared manager on every access instead of keeping a reference.
		/// </summary>
		IAssetManager AssetManager
		{
			get
			{
				return SurgeonApp.Common.Managers.AssetManager.Shared;
			}
		}

		public IObservable<AssetListFilters> AssetListFilterObservable()
		{
			return mAssetListFilterSubject2.AsObservable();
		}

		AssetListFilters assetListFilters;

		public AssetListFilters AssetListFilters
		{
			get
			{
				return assetListFilters;
			}
			// Every assignment is pushed to observers, including reassigning the current object,
			// which the update methods use to announce in-place changes.
			set
			{
				assetListFilters = value;
				mAssetListFilterSubject2.OnNext(value);
			}
		}


		public FilterListViewModel(IDevice device, FilterType filterType, ViewType viewType, ExpandedMode assetTypeExpanded = ExpandedMode.Default) : base(device)
		{
			this.FilterType = filterType;
			this.ViewType = viewType;
			this.ExpandMode = assetTypeExpanded;
		}

		/// <summary>
		/// Requires the filters to be loaded, since the current asset-type list is passed to the
		/// manager.
		/// </summary>
		public async Task UpdateAssetTypeFilter(AssetTypeFilter assetTypeFilter)
		{
			mIsBusySubject.OnNext(true);
			var response = await AssetManager.UpdateAssetTypeFilterAsync(assetTypeFilter, ViewType, assetListFilters.AssetTypeFilters).ConfigureAwait(false);
			if (response.HasError)
			{
				mIsBusySubject.OnNext(false);
				// After a failed toggle, reloads the filters and replaces the published options.
				await RefreshData();
			}
			else
			{
				FilterChanged = true;

				// Example label: a filter switched on gives the action text, then "_On", then its
				// Id, its Title and the screen name for this view type.
				var label = String.Format("{0}_{1}, Id:{2}, Title:{3}, List_Id:{4}", Strings.AnalyticsActionResourceTypes, assetTypeFilter.On ? @"On" : @"Off", assetTypeFilter.Id, assetTypeFilter.Title, Strings.ScreenName(ViewType));
				LogManagerShared?.SendEvent(Strings.AnalyticsCategoryFromViewType(viewType), Strings.AnalyticsActionFilter, label);

				// Reassigns the same instance so observers are told its lists may have changed.
				AssetListFilters = assetListFilters;
				mIsBusySubject.OnNext(false);
			}
		}

		public async Task UpdateLocaleFilter(LocaleFilter localeFilter)
		{
			mIsBusySubject.OnNext(true);
			var response = await AssetManager.UpdateLocaleFilterAsync(localeFilter, ViewType, assetListFilters.LocaleFilters).ConfigureAwait(false);
			if (response.HasError)
			{
				mIsBusySubject.OnNext(false);
				await RefreshData();
			}
			else
			{
				FilterChanged = true;

				var label = String.Format("{0}_{1}, Id:{2}, Title:{3}, List_Id:{4}", Strings.AnalyticsActionLanguages, localeFilter.On ? @"On" : @"Off", localeFilter.Id, localeFilter.Title, Strings.ScreenName(ViewType));
				LogManagerShared?.SendEvent(Strings.AnalyticsCategoryFromViewType(viewType), Strings.AnalyticsActionFilter, label);

				AssetListFilters = assetListFilters;
				mIsBusySubject.OnNext(false);
			}

		}

		/// <summary>
		/// Unlike the other two updates, busy is cleared in finally, so it also resets when the
		/// request throws; the exception still reaches the caller.
		/// </summary>
		public async Task UpdateTaxaFilter(TaxaFilter filter)
		{
			mIsBusySubject.OnNext(true);
			try
			{
				var response = await AssetManager.UpdateTaxaFilterAsync(filter, ViewType, assetListFilters.TaxaFilters).ConfigureAwait(false);
				if (response.HasError)
				{
					mIsBusySubject.OnNext(false);
					await RefreshData();
				}
				else
				{
					FilterChanged = true;

					var label = String.Format("{0}_{1}, Id:{2}, Title:{3}, List_Id:{4}", Strings.AnalyticsActionResourceTypes, filter.On ? @"On" : @"Off", filter.Id, filter.Title, Strings.ScreenName(ViewType));
					LogManagerShared?.SendEvent(Strings.AnalyticsCategoryFromViewType(viewType), Strings.AnalyticsActionFilter, label);

					AssetListFilters = assetListFilters;
				}
			}
			catch (Exception)
			{
				throw;
			}
			finally
			{
				mIsBusySubject.OnNext(false);
			}
		}

		Task refreshTask;

		/// <summary>
		/// A call while a load is running returns that load instead of starting another.
		/// </summary>
		public Task RefreshData()
		{
			if (refreshTask?.IsCompleted ?? true)
				refreshTask = refreshData();

			return refreshTask;
		}

		protected async Task refreshData()
		{
			// When either type is Unknown, nothing is requested and busy is not touched.
			if (FilterType != FilterType.Unknown && ViewType != ViewType.Unknown)
			{
				mIsBusySubject.OnNext(true);
				try
				{
					var response = await AssetManager.GetAssetListFiltersAsync(FilterType, ViewType).ConfigureAwait(false);
					if (response.HasError)
					{
						mIsBusySubject.OnNext(false);
						// The failure path ends this load, and the filters stay at their last
						// published value.
						return;
					}
					else if (response.ResponseObject != null)
					{
						// The new and latest list views get an empty asset-type list, so no
						// asset-type options are published for them.
						if (viewType == ViewType.WhatsNewList || viewType == ViewType.LatestList || viewType == ViewType.ViewAllLatest || viewType == ViewType.ViewAllWhatsNew)
							response.ResponseObject.AssetTypeFilters = new System.Collections.Generic.List<AssetTypeFilter>();
						AssetListFilters = response.ResponseObject;
						mIsBusySubject.OnNext(false);
					}
					else
					{
						mIsBusySubject.OnNext(false);
					}
				}
				catch (Exception)
				{
					// Exceptions from the load are swallowed once busy is cleared, and the filters
					// keep their last published value.
					mIsBusySubject.OnNext(false);
				}
			}
		}
	}
}
