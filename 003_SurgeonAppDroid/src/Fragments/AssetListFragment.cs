/*
 * Lists assets for a chosen taxa or specialty. Static factories build the fragment, fill its
 * arguments bundle and attach a new view model. The generic base class handles the parts shared by
 * such lists: it keeps the instance across configuration changes and requires the host to
 * implement the navigation listener. It also shows a filter menu when the view model supports
 * filtering. When the filter dialog reports a change, the base reloads filters and refreshes the
 * data. Subclasses add their own setup through the InitViewModel and SetupUI hooks, which run in
 * that order once the view exists.
 */
using System;
using System.Reactive;
using System.Reactive.Linq;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Lorlatro.Common.Helpers;
using Lorlatro.Common.Interfaces;
using Lorlatro.Common.Models;
using CommonServiceLocator;
using Newtonsoft.Json;
using SurgeonApp.Common.Constants;
using SurgeonApp.Common.Managers;
using SurgeonApp.Common.ViewModels;
using SurgeonApp.Droid.Adapters;
using SurgeonApp.Droid.Fragments;
using SurgeonApp.Droid.Helpers;
using SurgeonApp.Droid.Interfaces;
using SQLite;

namespace SurgeonApp.Droid.Fragments
{
	public class AssetListFragment : AssetListFragmentBase<AssetGroup>
	{
		protected override string _analyticsKey { get => "";set { } }

		public override string NavigationTitle => ViewModel.NavigationTitle;

		protected override string _tag => "";

		protected override int _resourceId => Resource.Layout.list_fragment_v2;

		public static AssetListFragment NewInstance(ViewType viewType = ViewType.AllCollections)
		{
			var assetListFragment = new AssetListFragment();
			return assetListFragment;
		}

		public static AssetListFragment ViewAllTaxaInstance(ViewType viewType, Taxa taxa)
		{
			var assetListFragment = NewInstance(viewType: viewType);
			// The view model is assigned straight to a property and is not in the bundle, so it
			// survives only while the instance is retained.
			var targetViewModel = new AssetListTaxaAssetTypeViewModel(ServiceLocator.Current.GetInstance<IDevice>());
			var arguments = new Bundle();
			arguments.PutInt(Constant.ARG_VIEW_TYPE, (int)viewType);
			// The taxa is stored as JSON, because a bundle holds only simple values.
			arguments.PutString(Constant.ARG_TAXA, JsonConvert.SerializeObject(taxa));
			arguments.PutInt(Constant.ARG_FILTER_TYPE, (int)FilterViewingState.Taxa);
			arguments.PutString("title", taxa.Title);
			assetListFragment.Arguments = arguments;
			assetListFragment.ViewModel = targetViewModel;
			return assetListFragment;
		}

		public static AssetListFragment ViewAllSpecialtyInstance(ViewType viewType, Taxa taxa)
		{
			// Goes through the three- and four-argument overloads to get a fragment with its view
			// model, then replaces the arguments with a bundle of the same keys and values.
			var assetListFragment = ViewAllSpecialtyInstance(viewType, taxa, null);
			var arguments = new Bundle();
			arguments.PutInt(Constant.ARG_VIEW_TYPE, (int)viewType);
			// Stores 0 under the view-model argument key, as every specialty factory does.
			arguments.PutInt(Constant.ARG_VIEW_MODEL, 0);
			arguments.PutString(Constant.ARG_TAXA, JsonConvert.SerializeObject(taxa));
			arguments.PutInt(Constant.ARG_FILTER_TYPE, (int)FilterViewingState.Specialty);
			arguments.PutString("title", taxa.Title);
			assetListFragment.Arguments = arguments;
			return assetListFragment;
		}

		public static AssetListFragment ViewAllSpecialtyInstance(ViewType viewType, Taxa taxa, AssetGroup assetGroup)
		{
			return ViewAllSpecialtyInstance(viewType, taxa, assetGroup, null);
		}

		public static AssetListFragment ViewAllSpecialtyInstance(ViewType viewType, Taxa taxa, AssetGroup assetGroup, string title)
		{
			var assetListFragment = NewInstance(viewType: viewType);
			var targetViewModel = new AssetListTaxaAssetTypeViewModel(ServiceLocator.Current.GetInstance<IDevice>());
			var arguments = new Bundle();
			arguments.PutInt(Constant.ARG_VIEW_TYPE, (int)viewType);
			arguments.PutInt(Constant.ARG_VIEW_MODEL, 0);
			arguments.PutString(Constant.ARG_TAXA, JsonConvert.SerializeObject(taxa));
			arguments.PutInt(Constant.ARG_FILTER_TYPE, (int)FilterViewingState.Specialty);
			// The title always comes from the taxa, whichever overload was called.
			arguments.PutString("title", taxa.Title);
			assetListFragment.Arguments = arguments;
			assetListFragment.ViewModel = targetViewModel;
			return assetListFragment;
		}
	}
}

namespace SurgeonApp.Droid.Fragments
{
	public abstract class AssetListFragmentBase<T> : BaseFragment
	{
		private FilterListViewModel _filterListViewModel;
		/// <summary>
		/// Holds the host activity weakly, so the fragment never keeps a destroyed activity alive.
		/// </summary>
		private WeakReference weakListenerReference;

		protected abstract int _resourceId { get; }
		protected abstract string _analyticsKey { get; set; }
		protected abstract string _tag { get; }

		private GroupedAssetListAdapter _adapter;

		public override string AnalyticsKey
		{
			get
			{
				return _analyticsKey;
			}
			set
			{
				_analyticsKey = value;
			}
		}

		public override string TAG
		{
			get
			{
				return _tag;
			}
		}
		public BaseListViewModel<AssetGroup> ViewModel { get; set; }

		/// <summary>
		/// Created lazily, on the first filter selection, from the view model's current filter and
		/// view type, so ViewModel must be set by then.
		/// </summary>
		private FilterListViewModel filterListViewModel
		{
			get
			{
				if (_filterListViewModel == null)
				{
					_filterListViewModel = new FilterListViewModel(Device, ViewModel.FilterType, ViewModel.ViewType);
				}
				return _filterListViewModel;
			}
		}
		protected GroupedAssetListAdapter adapter
		{
			get
			{
				return _adapter;
			}
			set
			{
				// Clearing the adapter detaches its handlers. Setting a non-null adapter attaches
				// handlers to that new adapter.
				if (value == null && _adapter != null)
				{
					_adapter?.RemoveEventHandlers();
					_adapter = value;
				}
				else
				{
					_adapter = value;
					_adapter?.AddEventHandlers();
				}
			}
		}

		public override void OnCreate(Bundle savedInstanceState)
		{
			base.OnCreate(savedInstanceState);
			// Retaining the instance keeps the ViewModel property, which is not saved in any
			// bundle, across activity recreation.
			RetainInstance = true;
			_analyticsKey = Strings.ScreenName(ViewType);
		}

		public override void OnCreateOptionsMenu(IMenu menu, MenuInflater inflater)
		{
			if (ViewModel.SupportsFilter)
			{
				inflater.Inflate(Resource.Menu.list_fragment_menu, menu);
			}
		}

		public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
			// attachToRoot is false because the fragment manager inserts the returned view itself.
			return inflater.Inflate(_resourceId, container, false);
		}

		public override void OnViewCreated(View view, Bundle savedInstanceState)
		{
			base.OnViewCreated(view, savedInstanceState);
			// The view model is initialised before SetupUI, so the UI can read from it.
			InitViewModel();
			SetupUI(view);
		}

		public override void OnAttach(Context context)
		{
			base.OnAttach(context);
			// A host that does not implement IAssetListNavigationListener fails fast when the
			// fragment is attached, before any view is created.
			if (context is IAssetListNavigationListener)
			{
				weakListenerReference = new WeakReference(context);
			}
			else
			{
				throw new NotSupportedException($"{context.ToString()} must implement IAssetListNavigationListener");
			}
		}

		public override bool OnOptionsItemSelected(IMenuItem item)
		{
			switch (item.ItemId)
			{
				case Resource.Id.filter_list:
					{
						var label = string.Format("List_Id:{0}", Strings.ScreenName(ViewModel.ViewType));
						LogManager.Shared?.SendEvent(Strings.AnalyticsCategoryFromViewType(ViewType), "Filter_Selected", label);
						var dialog = FilterListDialogFragment.NewInstance();
						dialog.Init(filterListViewModel);
						// When the dialog reports true, filters are reloaded before the refresh,
						// so the new data uses them.
						dialog.FormClosed += (dateChanged, arg2) =>
						{
							if (dateChanged)
							{
								ViewModel.LoadFilters();
								ViewModel.RefreshData();
							}
						};
						dialog.Show(Activity.SupportFragmentManager, "FilterListFragment");
						return true;
					}
				default:
					return base.OnOptionsItemSelected(item);
			}
		}

		/// <summary>
		/// Empty hooks; subclasses override them to set up the view model and wire views.
		/// </summary>
		protected virtual void InitViewModel()
		{ }

		protected virtual void SetupUI(View view)
		{ }
	}
}
