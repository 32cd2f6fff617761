/*
 * Shows one collection's details and its asset list side by side. Both panes share the
 * collection-detail view model taken from the shared locator. The screen is started with a
 * collection id and a tag naming the screen that opened it. OnCreate initialises the view model
 * with that id and only then creates both fragments. Back and up navigation use the tag to return
 * to the opener, and selecting an asset opens the asset detail screen with this screen as its
 * parent.
 */
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Support.Design.Widget;
using Android.Support.V4.App;
using Android.Support.V7.Widget;
using Android.Views;
using Lorlatro.Common.Helpers;
using Lorlatro.Common.Models;
using SurgeonApp.Common.ViewModels;
using SurgeonApp.Droid.Fragments;
using SurgeonApp.Droid.Interfaces;
using SurgeonApp.Droid.ViewModels;

namespace SurgeonApp.Droid.Activities
{
    /// <summary>
    /// Because orientation and screen size changes are declared here, rotating the device keeps
    /// this instance rather than recreating it, so OnCreate does not run again on rotation.
    /// </summary>
    [Activity(Name = "com.Lorlatro.SurgeonApp.activity.CollectionDetailActivity", Label = "CollectionDetailActivity", ConfigurationChanges = Android.Content.PM.ConfigChanges.Orientation | Android.Content.PM.ConfigChanges.ScreenSize)]
    public class CollectionDetailActivity : BaseActivity, IOnAssetSelectedListener, ICollectionDetail
    {
        const string CollectionIdExtra = "collection_id";
        const string CollectionExtra = "collection";
        const string ParentActivityExtra = "com.Lorlatro.SurgeonApp.EXTRA_PARENT_ACTIVITY";

        private Toolbar mToolbar;
        public CollectionDetailViewModel ViewModel { get; private set; }
        #region Life Cycle


        /// <summary>
        /// The parentActivity string should be one of the tags OnBackPressed recognises: Main,
        /// Search or CollectionDetail. Any other value, including null, sends back navigation to
        /// MainActivity.
        /// </summary>
        public static Intent GetStartIntent(Context context, string collectionId, string parentActivity)
        {
            Intent intent = new Intent(context, typeof(CollectionDetailActivity));
            intent.PutExtra(CollectionIdExtra, collectionId);
            intent.PutExtra(ParentActivityExtra, parentActivity);

            return intent;
        }
        protected override int LayoutResource
        {
            get
            {
                return Resource.Layout.activity_collection_detail;
            }
        }
        #endregion

        #region ICollectionDetail
        /// <summary>
        /// Both properties read through ViewModel, which is only assigned in OnCreate, so fragments
        /// must not read them before the activity is created.
        /// </summary>
        public Collection Collection => ViewModel.Collection;
        public IList<AssetItem> Items => ViewModel.Items;
        #endregion

        #region Base Overrides
        public override void OnBackPressed()
        {
            Intent upIntent;
            // Reads the tag stored by GetStartIntent. For example, SearchActivity passes Search,
            // so back returns to the search screen.
            var parent = Intent.Extras.GetString(ParentActivityExtra);
            if (parent == "Main")
            {
                upIntent = new Intent(this, typeof(MainActivity));
            }
            else if (parent == "Search"){
                upIntent = new Intent(this, typeof(SearchActivity));
            }
            else if (parent == "CollectionDetail"){
                upIntent = new Intent(this, typeof(CollectionDetailActivity));
            }
            else {
                upIntent = new Intent(this, typeof(MainActivity));
            }
            // ClearTop with SingleTop reuses an existing instance of the target activity in the
            // task and removes the activities above it, instead of stacking a new copy.
            upIntent.SetFlags(ActivityFlags.ClearTop | ActivityFlags.SingleTop);
            NavUtils.NavigateUpTo(this, upIntent);
        }
        protected override async void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            ViewModel = ViewModelLocator.Shared.CollectionDetail;

            // Fragments are added only on first creation. When state is restored, the fragment
            // manager brings back the existing ones, so adding them again would duplicate them.
            if (savedInstanceState == null)
            {
                var id = Intent.GetStringExtra(CollectionIdExtra);
                // The code after the await resumes on the UI thread, as the fragment transaction
                // and toolbar setup below touch views.
                await ViewModel.Init(id);

                CollectionDetailFragment fragment = CollectionDetailFragment.NewInstance(0);
                fragment.SetViewModel(ViewModel);

                CollectionAssetsFragment articleFragmentList = CollectionAssetsFragment.NewInstance();
                articleFragmentList.SetViewModel(ViewModel);

                SupportFragmentManager.BeginTransaction().Add(Resource.Id.left_fragment, fragment).Add(Resource.Id.right_fragment, articleFragmentList).Commit();
            }

            mToolbar = FindViewById<Toolbar>(Resource.Id.toolbar);

            if (mToolbar != null)
            {
                SetSupportActionBar(mToolbar);
                SupportActionBar.SetDisplayHomeAsUpEnabled(true);
                SupportActionBar.SetHomeButtonEnabled(false);
            }
        }

        protected override void OnSaveInstanceState(Bundle outState)
        {
            base.OnSaveInstanceState(outState);
            outState.PutString(CollectionIdExtra, Intent.GetStringExtra(CollectionIdExtra));
            outState.PutString(CollectionExtra, Intent.GetStringExtra(CollectionExtra));
        }

        /// <summary>
        /// Returning true means that whenever the framework consults this activity, navigating up
        /// rebuilds a fresh task stack for the parent.
        /// </summary>
        public override bool ShouldUpRecreateTask(Intent targetIntent)
        {
            return true;
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            var itemId = item.ItemId;
            switch (itemId)
            {
                case Android.Resource.Id.Home:
                    // GetParentActivityIntent returns null when no parent activity is declared for
                    // this screen. In that case up falls back to the tag-based navigation in
                    // OnBackPressed.
                    var upIntent = NavUtils.GetParentActivityIntent(this);
                    if (upIntent != null)
                    {
                        if (NavUtils.ShouldUpRecreateTask(this,upIntent))
                        {
                            Android.Support.V4.App.TaskStackBuilder.Create(this).AddNextIntentWithParentStack(upIntent).StartActivities();
                        }
                        else
                        {
                            NavUtils.NavigateUpTo(this, upIntent);
                        }
                    }
                    else
                    {
                        OnBackPressed();
                    }
                    break;

                case Resource.Id.menu_close:
                    Finish();
                    break;

                default:
                    return false;
            }
            return true;
        }
        #endregion


        #region IOnAssetSelectedListener Implementation
        public void OnDisplayAssetDetailSelected(AssetItem asset, ViewType viewType)
        {

            // Passes CollectionDetail as the parent tag so the asset detail screen can return
            // here. The asset's Position travels with its id.
            Intent intent = AssetDetailActivity.GetStartIntent(this, asset.Id, asset.Position, "CollectionDetail", false);
            StartActivity(intent);
        }
        #endregion
    }
}
