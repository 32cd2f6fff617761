using System;
using System.Collections.Generic;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Threading.Tasks;
using Lorlatro.Common.Helpers;
using Lorlatro.Common.Interfaces;
using Lorlatro.Common.Models;
using System.Reactive.Disposables;
using SurgeonApp.Common.Managers;

namespace SurgeonApp.Common.ViewModels
{
	/// <summary>
	/// Base for list screens: holds the items, keyword, filter, busy, empty and error state, and
	/// pushes each change through a BehaviorSubject so late subscribers get the latest value at
	/// once.
	/// </summary>
	public abstract class BaseListViewModel<T> : BaseViewModel
	{

		#region Private Variables
		private string _keywords;
		private EventHandler contentBuildDateChangedEventHandler;
		#endregion

		/// <summary>
		/// Observable object for the Keywords field
		/// </summary>
		protected BehaviorSubject<string> mKeywordSearchStringSubject { get; private set; } = new BehaviorSubject<string>(null);

		/// <summary>
		/// Observable object for the AssetListFilters
		/// </summary>
		protected BehaviorSubject<AssetListFilters> mAssetListFilterSubject { get; private set; } = new BehaviorSubject<AssetListFilters>(null);

		protected CompositeDisposable disposibleBag = new CompositeDisposable();

		bool mSupportsFilter;
		bool mSupportsFavorites;
		bool mSupportsSearch = true;
		bool mSupportsDownload = true;
		bool mSupportsShare = true;

		Taxa _taxa;
		AssetType _assetType;
		FilterType _filterType = FilterType.Unknown;
		ViewType _viewType;

		protected AssetListFilters _assetListFilters { get; set; }
		/// <summary>
		/// Returns the observable object
		/// </summary>
		public IObservable<string> KeywordSearchStringObservable()
		{
			return mKeywordSearchStringSubject.AsObservable();
		}

		/// <summary>
		/// Returns the observable object
		/// </summary>
		public IObservable<AssetListFilters> AssetListFilterObservable()
		{
			return mAssetListFilterSubject.AsObservable();
		}

		/// <summary>
		/// Gets or sets the keywords.
		/// </summary>
		/// <value>The keywords.</value>
		public string Keywords
		{
			get
			{
				return _keywords;
			}
			set
			{

				// Only a real change resets the list, so setting the same keywords again keeps the
				// current items.
				if (_keywords != value)
				{
					_keywords = value;
					// Subscribers hear of the new keywords before Title, SupportsFilter and Items
					// change, so they see the old list state when they react.
					mKeywordSearchStringSubject.OnNext(value);
					Title = string.Format("{0}: {1}", Device.GetString("SEARCH"), Keywords);
					// Filtering is offered only while there are non-blank keywords to filter.
					SupportsFilter = !string.IsNullOrWhiteSpace(_keywords);
					// Clearing the list pushes null to ItemsObservable and marks the list empty
					// until a new search fills it.
					Items = null;
				}
			}
		}

		/// <summary>
		/// Sets the AssetListFilters
		/// </summary>
		/// <param name="assetListFilters">AssetListFilters object</param>
		public void SetFilter(AssetListFilters assetListFilters)
		{
			_assetListFilters = assetListFilters;
			// _assetListFilters is set first so code reacting to the emission reads the new
			// filters.
			mAssetListFilterSubject.OnNext(assetListFilters);
		}

		/// <summary>
		/// Indicates whether the asset supports downloads/offline view
		/// </summary>
		/// <value><c>true</c> if supports downloads; otherwise, <c>false</c>.</value>
		public bool SupportsDownloads
		{
			get { return mSupportsDownload; }
			protected set {
				SetProperty(ref mSupportsDownload, value);
			}
		}

		/// <summary>
		/// Gets or sets whether view supports Share
		/// </summary>
		/// <value><c>true</c> if supports share; otherwise, <c>false</c>.</value>
		public bool SupportsShare
		{
			get { return mSupportsShare; }
			protected set {
				SetProperty(ref mSupportsShare, value);
			}
		}

		/// <summary>
		/// Indicates whether the view supports favorites
		/// </summary>
		/// <value><c>true</c> if supports favorites; otherwise, <c>false</c>.</value>
		public bool SupportsFavorites
		{
			get { return mSupportsFavorites; }
			protected set {
				SetProperty(ref mSupportsFavorites, value);
			}
		}

		/// <summary>
		/// Indicates whether the view supports filtering
		/// </summary>
		/// <value><c>true</c> if supports filters; otherwise, <c>false</c>.</value>
		public bool SupportsFilter
		{
			get { return mSupportsFilter; }
			set
			{
				SetProperty(ref mSupportsFilter, value);
			}
		}

		/// <summary>
		/// Indicates whether the view supports search
		/// </summary>
		/// <value><c>true</c> if supports search; otherwise, <c>false</c>.</value>
		public bool SupportsSearch
		{
			get { return mSupportsSearch; }
			set
			{
				SetProperty(ref mSupportsSearch, value);
			}
		}

		/// <summary>
		/// Controls the display of the progress bar
		/// </summary>
		/// <value><c>true</c> if is busy; otherwise, <c>false</c>.</value>
		public new bool IsBusy
		{
			// The getter is protected, so views read busy state only through the busy observable,
			// which the setter feeds before the base property changes.
			protected get { return base.IsBusy; }
			set { mIsBusySubject.OnNext(value); base.IsBusy = value; }
		}

		/// <summary>
		/// Gets or sets the list type
		/// </summary>
		/// <value>The taxa.</value>
		public Taxa Taxa
		{
			get
			{
				return _taxa;
			}
			set
			{
				if (_taxa != value)
				{
					_taxa = value;
				}
			}
		}

		/// <summary>
		/// Asset Type of the items in the list
		/// </summary>
		/// <value>The type of the asset.</value>
		public AssetType AssetType
		{
			get
			{
				return _assetType;
			}
			set
			{
				_assetType = value;
				// Filtering is on only when no asset type is set; setting a type turns it off,
				// overriding the keyword rule.
				SupportsFilter = _assetType == null;

			}
		}

		/// <summary>
		/// Gets or sets the Filter Type for the AssetListFilters object
		/// </summary>
		/// <value>The type of the filter.</value>
		public FilterType FilterType
		{
			get
			{
				return _filterType;
			}
			set
				{ SetProperty(ref _filterType, value); }
		}

		/// <summary>
		/// Gets or sets the Asset View Type
		/// </summary>
		/// <value>The type of the view.</value>
		public ViewType ViewType
		{
			get { return _viewType; }
			set
			{
				SetProperty(ref _viewType, value);
			}

		}

		public string noResultsText;
		/// <summary>
		/// Gets or sets the results text.
		/// </summary>
		/// <value>The results text.</value>
		public virtual string NoResultsText
		{
			get
			{
				// The localized default is fetched on first read; a subclass that sets an empty
				// string keeps it, since only null falls back.
				if (noResultsText == null)
				{
					noResultsText = Device.GetString("TRY_CHANGING_YOUR_FILTERS");
				}
				return noResultsText;
			}
			protected set { noResultsText = value; }
		}

		#region updatedItems observer
		/// <summary>
		/// Observable object for the Item field
		/// </summary>
		protected BehaviorSubject<Tuple<DownloadStatus, AssetItem, bool>> UpdatedItemsSubject { get; private set; } = new BehaviorSubject<Tuple<DownloadStatus, AssetItem, bool>>(new Tuple<DownloadStatus, AssetItem, bool>(DownloadStatus.Unknown, null, false));

		/// <summary>
		/// Returns the observable object
		/// </summary>
		public IObservable<Tuple<DownloadStatus, AssetItem, bool>> UpdatedItemsObservable()
		{
			return UpdatedItemsSubject.AsObservable();
		}

		#endregion

		#region ApiError
		/// <summary>
		/// Observable object for the ApiError field
		/// </summary>
		protected BehaviorSubject<string> mApiErrorSubject = new BehaviorSubject<string>("");

		/// <summary>
		/// Returns the observable object
		/// </summary>
		public IObservable<string> ApiErrorObservable()
		{
			return mApiErrorSubject.AsObservable();
		}

		ApiException apiError;
		public ApiException ApiError
		{
			get
			{
				return apiError;
			}

			set
			{
				// A null value is ignored, so ApiError cannot be cleared and the error observable
				// keeps its last message.
				if (value != null) { mApiErrorSubject.OnNext(value.Message); SetProperty(ref apiError, value); };
			}
		}

		#endregion
		#region Items
		/// <summary>
		/// Observable object for the Item field
		/// </summary>
		protected BehaviorSubject<IList<T>> mItemsSubject { get; private set; } = new BehaviorSubject<IList<T>>(new List<T>());

		/// <summary>
		/// Returns the observable object
		/// </summary>
		public IObservable<IList<T>> ItemsObservable()
		{
			return mItemsSubject.AsObservable();
		}

		IList<T> items;
		/// <summary>
		///  Items to display in the list
		/// </summary>
		/// <value>The items.</value>
		public IList<T> Items
		{
			get
			{
				// The getter never returns null, even after Items was set to null; it swaps in an
				// empty list.
				if (items == null)
				{
					items = new List<T>();
				}
				return items;
			}
			set
			{
				// Null is the reset signal: it is always emitted and always marks the list empty,
				// even if items was already null.
				if (value == null)
				{
					mItemsSubject.OnNext(null);
					mIsListEmptySubject.OnNext(true);
					SetProperty(ref items, value);
				}
				else if (value != items)
				{
					mItemsSubject.OnNext(value);
					SetProperty(ref items, value);
				}
			}
		}

		#endregion
		#region IsListEmpty
		/// <summary>
		/// Observable object for the IsListEmpty field
		/// </summary>
		protected BehaviorSubject<bool> mIsListEmptySubject = new BehaviorSubject<bool>(true);


		/// <summary>
		/// Returns the observable object
		/// </summary>
		public IObservable<bool> IsListEmptyObservable()
		{
			return mIsListEmptySubject.AsObservable();
		}

		bool isListEmpty;
		/// <summary>
		/// Indicates whether the items list is empty
		/// </summary>
		/// <value><c>true</c> if is list empty; otherwise, <c>false</c>.</value>
		public bool IsListEmpty
		{
			get
			{
				return isListEmpty;
			}
			protected set
			{

				// Emits even when the value is unchanged, unlike SetProperty, so subscribers
				// always hear a repeated state.
				mIsListEmptySubject.OnNext(value);
				SetProperty(ref isListEmpty, value);
			}
		}

		#endregion

		protected BaseListViewModel(IDevice device) : base(device)
		{
		}

		public void InitType(ViewType type)
		{
			ViewType = type;
		}

		/// <summary>
		/// Init the specified type and filterRequired.
		/// </summary>
		/// <param name="type">Type.</param>
		/// <param name="filterRequired">If set to <c>true</c> filter required.</param>
		public void Init(ViewType type, FilterType filterType, bool filterRequired = true)
		{
			ViewType = type;
			FilterType = filterType;
			if (filterRequired)
			{
				// Filters are loaded with the FilterType and ViewType set just above, so this call
				// must stay after them.
				LoadFilters();
			}
		}

		/// <summary>
		/// Refreshes the data.
		/// </summary>
		public abstract Task RefreshData();

		public override void AddEventHandlers()
		{
			base.AddEventHandlers();

			// Kept in a field so RemoveEventHandlers can detach this same delegate; a new lambda
			// there would not unsubscribe it.
			contentBuildDateChangedEventHandler = async (sender, e) => await RefreshData();
			Settings.ContentBuildDateChanged += contentBuildDateChangedEventHandler;

		}

		public override void RemoveEventHandlers()
		{
			base.RemoveEventHandlers();

			Settings.ContentBuildDateChanged -= contentBuildDateChangedEventHandler;
		}

		/// <summary>
		/// Loads the filters from the local db.
		/// </summary>
		public void LoadFilters()
		{
			_assetListFilters = AssetManager.Shared.GetAssetListFilters(FilterType, ViewType);
		}
	}
}
