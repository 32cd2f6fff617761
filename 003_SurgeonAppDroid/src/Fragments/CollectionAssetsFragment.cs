/*
 * Shows the assets of one collection as a list inside a host that must implement
 * ICollectionDetail, and offers a share action in the options menu. The view model is handed in
 * through SetViewModel, not looked up. The base list class owns the recycler view and passes items
 * to RefreshAdapter. The adapter is built on the first refresh and reused after that. The Init
 * overrides here do nothing.
 */
using Android.OS;
using Android.Views;
using SurgeonApp.Common.ViewModels;
using SurgeonApp.Droid.Adapters;
using System;
using System.Collections.Generic;
using System.Reactive.Linq;
using Lorlatro.Common.Helpers;
using Lorlatro.Common.Interfaces;
using Lorlatro.Common.Models;
using SurgeonApp.Common.Managers;

namespace SurgeonApp.Droid.Fragments
{
    public class CollectionAssetsFragment : BaseAssetListFragment<AssetListAdapter, CollectionDetailViewModel>
    {
        public override string TAG => "CollectionAssetsFragment";

        /// <summary>
        /// InitViewModel is empty, so this is the only place in this class where ViewModel is
        /// assigned. The caller must supply it before a share selection or a refresh reads it.
        /// </summary>
        public void SetViewModel(CollectionDetailViewModel viewmodel)
        {
            ViewModel = viewmodel;
        }

        // Newinstance constructor for creating fragment with arguments
        public static CollectionAssetsFragment NewInstance()
        {
            var fragment = new CollectionAssetsFragment();
            var args = new Bundle();
            fragment.Arguments = args;
            return fragment;
        }

        public override void OnAttach(Android.Content.Context context)
        {
            base.OnAttach(context);

            // Any host that lacks ICollectionDetail makes attach fail with NotSupportedException.
            // A matching host is held only through a WeakReference, so the fragment does not keep
            // it alive.
            if (context is Interfaces.ICollectionDetail)
            {
                weakListenerReference = new WeakReference((Interfaces.ICollectionDetail)context);
            }
            else
            {
                throw new NotSupportedException($"{context.ToString()} must implement IOnCollectionSelectedListener");
            }
        }

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
        }

        public override void OnCreateOptionsMenu(IMenu menu, MenuInflater inflater)
        {
            inflater.Inflate(Resource.Menu.fragment_assetdetail, menu);
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            var id = item.ItemId;
            if (id == Resource.Id.menu_share)
            {
                // The analytics event is sent before the share command runs, and its category is
                // always the Collection view type. If ShareCommand is null, only the event is
                // sent, and the item still counts as handled.
                ManagerBase<LogManager>.Shared?.SendEvent(Common.Constants.Strings.AnalyticsCategoryFromViewType(ViewType.Collection), Common.Constants.Strings.AnalyticsActionMenuItemSelected, Common.Constants.Strings.LabelForMenuAction(Common.Constants.Strings.AnalyticsActionShare, ""));
                ViewModel.ShareCommand?.Execute(null);
                return true;
            }

            return base.OnOptionsItemSelected(item);
        }

        #region Base Override

        protected override void InitAdapter()
        {

        }

        protected override void InitUI(View view)
        {

        }

        protected override void InitViewModel()
        {
        }

        protected override void InitState(Bundle savedInstanceState)
        {
        }

        /// <summary>
        /// The adapter is created once with the Collection view type and AssetItemClicked as its
        /// click handler. SetAdapter runs on every refresh and re-attaches that same instance
        /// before the new items are pushed into it.
        /// </summary>
        protected override void RefreshAdapter(IList<AssetItem> items)
        {
            if (adapter == null)
            {
                adapter = new AssetListAdapter(ViewType.Collection, AssetItemClicked);
            }
            mAssetRecyclerView.SetAdapter(adapter);
            adapter.SetItems(items, false);
        }

        #endregion
    }
}
