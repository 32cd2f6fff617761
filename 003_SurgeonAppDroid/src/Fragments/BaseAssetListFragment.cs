using System;
using Android.OS;
using Android.Support.V7.Widget;
using Android.Views;
using Lorlatro.Common.Models;
using Lorlatro.Common.Helpers;
using Lorlatro.Common.Interfaces;
using SurgeonApp.Common.Constants;
using SurgeonApp.Common.Helpers;
using SurgeonApp.Common.ViewModels;
using SurgeonApp.Droid.Adapters;
using SurgeonApp.Droid.Interfaces;
using SurgeonApp.Droid.ViewModels;
using SurgeonApp.Droid.Extensions;
using System.Reactive.Linq;
using System.Threading;
using SurgeonApp.Common.Managers;

namespace SurgeonApp.Droid.Fragments
{
	/// <summary>
	/// Function Code Base Class
	/// </summary>
	/// <param name="A">Adapter type</param>
	/// <param name="VM">View model type</param>
    public abstract class BaseAssetListFragment<A, VM> : BaseListFragment<A, AssetItem, VM>
		where A : AssetListAdapter
        where VM : BaseListViewModel<AssetItem>
    {
		/// <summary>
		/// Starts empty, so analytics report no key until a caller assigns one through
		/// AnalyticsKey.
		/// </summary>
		private string _analyticsKey = string.Empty;

		#region Protected Properties

		/// <summary>
		/// Gets the layout resource file.
		/// </summary>
		/// <value>The layout resource file.</value>
		protected override int LayoutResource => Resource.Layout.Fragment_BaseDisplayList;

		/// <summary>
		/// Gets the filter list view model.
		/// </summary>
		/// <value>The filter list view model.</value>
		FilterListViewModel filterListViewModel {
			get {
				// Created lazily because ViewModel is only available after the base class has
				// initialised it; the same instance is reused, so filter selections persist across
				// dialog openings.
				if (_filterListViewModel == null) {
					_filterListViewModel = new FilterListViewModel(Device, FilterType.MultiSelect, ViewModel.ViewType);
				}
				return _filterListViewModel;
			}
		}
		FilterListViewModel _filterListViewModel;

		#endregion

		#region Public Properties

		/// <summary>
		/// Gets or sets the analytics key.
		/// </summary>
		/// <value>The analytics key.</value>
		public override string AnalyticsKey
		{
			get { return _analyticsKey; }
			set { _analyticsKey = value;}
		}

		#endregion

		#region Lifecycle Events

        /// <summary>
        /// On attach
        /// </summary>
        /// <param name="context">appiled to activity context</param>
        public override void OnAttach(Android.Content.Context context) {
            base.OnAttach(context);
            // The host activity must implement IOnAssetSelectedListener; any other host fails at
            // attach time instead of at the first click.
            if (context is IOnAssetSelectedListener) {
                // Held weakly so a retained fragment does not keep a destroyed activity alive
                // across configuration changes.
                this.weakListenerReference = new WeakReference(context);
			} else {
                throw new NotSupportedException(String.Format("{0} must implement IOnAssetSelectedListener", context.ToString()));
            }
        }

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            // Retained across configuration changes, so the view model, subscriptions and filter
            // state survive rotation; OnAttach runs again and replaces the weak listener reference
            // with the new activity.
            RetainInstance = true;
        }
        #endregion

        #region UI

        /// <summary>
        /// Setups up UI
        /// </summary>
        /// <param name="view">view apply ui configurations</param>
        protected override void SetupUI(View view) {
            base.SetupUI(view);
            //Listen for boradcast messages
			disposibleBag.Add(NotificationManager.Shared.Observable().ObserveOn(SynchronizationContext.Current).Where(type => type is FilterChangedEventArgs).Subscribe(type => {
				// A filter notification that reports no change is ignored, which avoids reloading
				// the list needlessly.
				if (((FilterChangedEventArgs)type).Changed) {
					ViewModel.RefreshData();
				}
			}));
            // Only updates whose third element is true reach the adapter; the index argument in
            // this Where overload is unused.
            disposibleBag.Add(ViewModel.UpdatedItemsObservable().ObserveOn(SynchronizationContext.Current).Where((arg1, arg2) => arg1.Item3).Subscribe(item =>
            {
				switch (item.Item1) {
					case DownloadStatus.InProgress:
					case DownloadStatus.Downloading:
						// Both in-progress states add the item, so the adapter is expected to
						// tolerate an item that is already present.
						adapter.AddItem(item.Item2);
						break;
					// A failed download takes the item out of the list, and a completed one is
					// redrawn in place.
					case DownloadStatus.Errored:
						adapter.RemoveItem(item.Item2);
						break;
					case DownloadStatus.Downloaded:
						adapter.ItemChanged(item.Item2);
						break;
					// Any other status leaves the list as it is.
					default:
						break;
				}

            }));
        }

        /// <summary>
        /// Creates top menu options
        /// </summary>
        /// <param name="menu">menu to add topmenu options</param>
        /// <param name="inflater">apply topmenu entries to inflater</param>
        public override void OnCreateOptionsMenu (IMenu menu, MenuInflater inflater)
		{
			if (ViewModel.SupportsFilter) {
				// The menu is cleared first so that items from the activity or from other
				// fragments do not appear next to the filter action.
				menu.Clear();
				inflater.Inflate(Resource.Menu.appbar_normal, menu);
			}
		}

		/// <summary>
		/// Selected top menu option - Normally filter.
		/// </summary>
		/// <param name="item">item clicked</param>
		public override bool OnOptionsItemSelected(IMenuItem item)
		{
            if (item.ItemId == Resource.Id.appMenuFilter) {
                var screenPath = $"List_Id:{Strings.ScreenName(ViewModel.ViewType)}";
                // The analytics event is sent before the dialog opens, so cancelled filter
                // sessions are counted as well.
                ManagerBase<SurgeonApp.Common.Managers.LogManager>.Shared?.SendEvent(Strings.AnalyticsCategoryFromViewType(ViewType), "Filter_Selected", screenPath);
                FilterListDialogFragment filter = FilterListDialogFragment.NewInstance();
                filter.Init(filterListViewModel);
                // Add action to take after the dialog closes
                filter.FormClosed += (dataChanged, arg2) =>
                {
                    // Filters are reloaded before the refresh so the new query uses the selections
                    // just made in the dialog; closing without changes leaves the data alone.
                    if (dataChanged)
                    {
                        ViewModel.LoadFilters();
                        ViewModel.RefreshData();
                    }
                };
                filter.Show(Activity.SupportFragmentManager, "FilterListFragment");

                return true;
            }
            return base.OnOptionsItemSelected(item);
        }

        #endregion

        /// <summary>
        /// Handles item click actions
        /// </summary>
        /// <param name="assetItem">asset item object</param>
        /// <param name="actionType">type of action taken - Donload, share, export....</param>
        protected virtual void AssetItemClicked(AssetItem assetItem, ActionType actionType)
		{
			// Clicks are dropped once the host activity has been collected, since there would be
			// nothing to notify.
			if (weakListenerReference.IsAlive) {
				switch(actionType)
				{
					case ActionType.Clicked:
						OnAssetItemClicked(assetItem);
						break;
					case ActionType.Deleted:
						OnAssetItemDeleted(assetItem);
						break;
					case ActionType.Download:
						OnAssetItemDownload(assetItem);
						break;
					case ActionType.Share:
						OnAssetItemShare(assetItem);
						break;
				}
			}
		}

		/// <summary>
		/// Called when [asset item clicked].
		/// </summary>
		/// <param name="assetItem">Asset item.</param>
		protected virtual void OnAssetItemClicked(AssetItem assetItem) {
            (weakListenerReference.Target as IOnAssetSelectedListener).OnDisplayAssetDetailSelected(assetItem, ViewModel.ViewType);
            ManagerBase<SurgeonApp.Common.Managers.LogManager>.Shared?.SendEvent(Strings.AnalyticsCategoryFromViewType(ViewModel.ViewType), Strings.AnalyticsActionViewed, Strings.LabelForAssetDetails(assetItem));
		}

		/// <summary>
		/// Called when [asset item deleted].
		/// </summary>
		/// <param name="assetItem">Asset item.</param>
		protected virtual void OnAssetItemDeleted(AssetItem assetItem) {
			// Only the cart view is refreshed after a delete; other views keep their current
			// items.
			if (ViewType == ViewType.Cart) {
                ViewModel.RefreshData();
			}
		}
        /// <summary>
        /// Called when [asset item selected download].
        /// </summary>
        /// <param name="assetItem">Asset item.</param>
        protected virtual void OnAssetItemDownload(AssetItem assetItem) {
           
        }

        /// <summary>
        /// Called when [asset item selected share].
        /// </summary>
        /// <param name="assetItem">Asset item.</param>
        protected virtual void OnAssetItemShare(AssetItem assetItem) {
            
        }
    }
}
