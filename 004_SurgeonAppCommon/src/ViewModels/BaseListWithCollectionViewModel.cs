/*
 * Adds a strip of curated collections to the base list model. RefreshData clears the strip and
 * then fetches one more collection than numberToDisplay from the asset manager. It publishes the
 * collections, their emptiness, their busy state and whether a view-all entry should show through
 * behavior subjects. The list subclasses call base.RefreshData to get this strip alongside their
 * own items. A call made while a fetch is running gets back that same task.
 */
using System;
using System.Threading.Tasks;
using System.Collections.Generic;
using SurgeonApp.Common.Managers;
using Lorlatro.Common.Interfaces;
using Lorlatro.Common.Models;
using System.Linq;
using Lorlatro.Common.Extensions;
using System.Reactive.Subjects;
using System.Reactive.Linq;

namespace SurgeonApp.Common.ViewModels
{
    public class BaseListWithCollectionViewModel<T> : BaseListViewModel<T>
    {
		public bool ShowCollections { 
			get{ return _showCollections;}
			set {
				_showCollections = value;
			}
		}
		private bool _showCollections = true;
        /// <summary>
        /// The number of collections shown inline. One more than this is requested, so a surplus
        /// item signals that a view-all entry is needed.
        /// </summary>
        int numberToDisplay = 10;

		public int orientation = 1;
	
        /// <summary>
        /// Observable object for the CollectionList field
        /// </summary>
        private IList<Collection> collectionItems;
        protected BehaviorSubject<IList<Collection>> mCollectioncollectionItemsSubject { get; private set; } = new BehaviorSubject<IList<Collection>>(new List<Collection>());
        /// <summary>
        /// Returns the observable object
        /// </summary>
        public IObservable<IList<Collection>> CollectionItemsObservable()
        {
            return mCollectioncollectionItemsSubject.AsObservable();
        }

        /// <summary>
        /// Collections to display in the list
        /// </summary>
        /// <value>The items.</value>
        public IList<Collection> CollectionItems
        {
            get
            {
                if (collectionItems == null)
                {
                    collectionItems = new List<Collection>();
                }
                return collectionItems;
            }
            set
            {
                // Null is published as-is and also marks the collection list empty; RefreshData
                // uses this to clear the strip before each fetch.
                if (value == null)
                {
                    mCollectioncollectionItemsSubject.OnNext(null);
                    mIsCollectionListEmptySubject.OnNext(true);
                    SetProperty(ref collectionItems, value);
                }
                else if (value != collectionItems)
                {
                    mCollectioncollectionItemsSubject.OnNext(value);
                    SetProperty(ref collectionItems, value);
                }
            }
        }
		
        protected BehaviorSubject<bool> mIsCollectionListBusySubject = new BehaviorSubject<bool>(false);

        /// <summary>
        /// Returns the observable object
        /// </summary>
        public IObservable<bool> IsCollectionListBusyObservable()
        {
            return mIsCollectionListBusySubject.AsObservable();
        }

        private BehaviorSubject<bool> mShowViewAllSubject = new BehaviorSubject<bool>(false);

        /// <summary>
        /// Returns the observable object
        /// </summary>
        public IObservable<bool> ShowViewAllObservable()
        {
            return mShowViewAllSubject.AsObservable();
        }

        /// <summary>
        /// Observable object for the IsCollectionListEmpty field
        /// </summary>
        protected BehaviorSubject<bool> mIsCollectionListEmptySubject = new BehaviorSubject<bool>(false);

        /// <summary>
        /// Returns the observable object
        /// </summary>
        public IObservable<bool> IsCollectionListEmptyObservable()
        {
            return mIsCollectionListEmptySubject.AsObservable();
        }

        bool isCollectionListEmpty;
        /// <summary>
        /// Indicates whether the collections list is empty
        /// </summary>
        /// <value><c>true</c> if is Collection list empty; otherwise, <c>false</c>.</value>
        public bool IsCollectionListEmpty
        {
            get
            {
                return isCollectionListEmpty;
            }
            protected set
            {

                mIsCollectionListEmptySubject.OnNext(value);
                SetProperty(ref isCollectionListEmpty, value);
            }
        }


        #region inherited abstracts
        public BaseListWithCollectionViewModel(IDevice device) : base(device)
        {
        }

        Task refreshTask;

        public override Task RefreshData()
        {
            // A call while a fetch is still running returns that running task instead of starting
            // a second one. The strip is therefore cleared only when a new fetch actually starts.
            if (refreshTask?.IsCompleted ?? true)
            {
                CollectionItems = null;
                refreshTask = refreshData();
            }
            return refreshTask;
        }

        async Task refreshData()
        {
            // When filters are loaded and neither the all-asset-types filter nor the collections
            // filter is on, the fetch is skipped and the strip is reported empty. When no filters
            // are loaded, the fetch runs.
            if(_assetListFilters != null && _assetListFilters.AssetTypeFilters != null)
            {
                List<AssetTypeFilter> filteredAssets = _assetListFilters.AssetTypeFilters.FindAll(a => (a.Id == "LorlatroAllAssetTypes" && a.On) || (a.Id == "SURGEON_APP_COLLECTIONS" && a.On));
                if (filteredAssets.Count == 0)
                {
                    mIsCollectionListBusySubject.OnNext(false);
                    mIsCollectionListEmptySubject.OnNext(true);
                    CollectionItems = null;
                    return;
                }
            }
            mIsCollectionListBusySubject.OnNext(true);
            // Passes the current view type, taxa and keywords, so subclasses that set Keywords or
            // Taxa get matching collections.
            var response = await AssetManager.Shared.GetCuratedCollectionsAsync(null, ViewType, Taxa, Keywords, (numberToDisplay + 1)).ConfigureAwait(false);

            if (response.HasError || response.ResponseObject == null)
            {
                mIsCollectionListBusySubject.OnNext(false);
                mIsCollectionListEmptySubject.OnNext(true);
                return;
            }

            var items = response.ResponseObject as List<Collection>;

            // Example: 11 returned gives view-all true and shows the first 10. 7 returned gives
            // view-all false and shows all 7. 0 returned leaves CollectionItems at the null set by
            // RefreshData and reports the strip empty.
            mShowViewAllSubject.OnNext(items.Count > numberToDisplay);
            mIsCollectionListEmptySubject.OnNext(items.Count == 0);
            if (items.Count > 0)
            {
                CollectionItems = items.GetRange(0, (items.Count > (numberToDisplay)) ? (numberToDisplay) : items.Count);
            }

            mIsCollectionListBusySubject.OnNext(false);
        }
        #endregion


    }
}
