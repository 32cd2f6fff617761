/*
 * Main screen with a navigation drawer and one content_frame, in which fragments are swapped. A
 * new instance shows the discover fragment, starts the featured-item update job, listens for
 * forced sign-outs sent as local broadcasts, and opens the consent form when the view model asks
 * for it. Drawer items replace top-level fragments without a back-stack entry. The listener
 * callbacks raised by those fragments push deeper fragments onto the back stack, and the
 * back-stack count decides whether the drawer icon or the up arrow is shown. Results from the
 * logout, unauthorized and consent activities come back through OnActivityResult. A sign-out ends
 * either in UnAuthorizedActivity or, when the app is in the background, in a system notification.
 */
using System;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Android.Support.Design.Widget;
using Android.Support.V4.App;
using Android.Support.V4.Widget;
using Android.Support.V7.App;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Widget;
using SurgeonApp.Droid.Fragments;
using Lorlatro.Common.Helpers;
using Lorlatro.Common.Interfaces;
using Lorlatro.Common.Models;
using SurgeonApp.Common.ViewModels;
using SurgeonApp.Droid.Helpers;
using SurgeonApp.Droid.Receivers;
using SurgeonApp.Droid.Services;
using SurgeonApp.Droid.ViewModels;
using SurgeonApp.Common.Managers;
using SurgeonApp.Common.Constants;
using SurgeonApp.Droid.Interfaces;

namespace SurgeonApp.Droid.Activities
{
    [Activity(
        Name = "com.Lorlatro.SurgeonApp.MainActivity",
        Label = "@string/DISCOVER",
        LaunchMode = LaunchMode.SingleTask,
        ConfigurationChanges = ConfigChanges.ScreenSize | ConfigChanges.Orientation)]
    public class MainActivity : BaseActivity, NavigationView.IOnNavigationItemSelectedListener, IBrowseTaxonListener, IOnSettingsItemSelectedListener, IOnAssetSelectedListener, IAssetListNavigationListener, IOnCollectionSelectedListener, IOnFeatureSelectedListener, ISpecialtyNavigationListener, ITaxonGroupNavigationListener, Android.Support.V4.App.FragmentManager.IOnBackStackChangedListener
    {
        protected override int LayoutResource => Resource.Layout.activity_main;

        /// <summary>
        /// When this is true, OnResume opens UnAuthorizedActivity and returns before the
        /// connectivity receiver is registered.
        /// </summary>
        bool contentUpdateFinishedInBackground = false;

        NavigationView navigationView;
        CustomActionBarDrawerToggle toggle;
        ConnectivityChangeReceiver connectivityChangeReceiver;
        LogOutReceiver logOutReceiver;
        AppBarLayout appBarLayout;
        public AppBarLayout AppBarLayout => appBarLayout;

        public AuthorizedViewModel ViewModel => ViewModelLocator.Shared.Authorized;

        DiscoverFragment _discoverFragment = null;
        /// <summary>
        /// Each top-level fragment is created on first use and then cached for the life of the
        /// activity, so picking a drawer item again reuses the same instance.
        /// </summary>
        DiscoverFragment discoverFragment => _discoverFragment ?? (_discoverFragment = DiscoverFragment.NewInstance(10));

        BrowseSpecialtyFragment _browseFragment = null;
        BrowseSpecialtyFragment browseFragment => _browseFragment ?? (_browseFragment = BrowseSpecialtyFragment.NewInstance());

        SettingsFragment _settingsFragment = null;
        SettingsFragment settingsFragment => _settingsFragment ?? (_settingsFragment = SettingsFragment.NewInstance());

        DownloadListFragment _downloadFragment = null;
        DownloadListFragment downloadFragment => _downloadFragment ?? (_downloadFragment = DownloadListFragment.NewInstance());

        LayoutTestFragment _layoutTestFragment = null;
        LayoutTestFragment layoutTestFragment => _layoutTestFragment ?? (_layoutTestFragment = LayoutTestFragment.NewInstance());

        /// <summary>
        /// Holds the last top-level fragment set by the ReplaceFragment override. It falls back to
        /// the discover fragment when nothing has been set. Fragments pushed with
        /// ReplaceFragmentAddToBackStack do not update it.
        /// </summary>
        Android.Support.V4.App.Fragment _currentFragment = null;
        Android.Support.V4.App.Fragment currentFragment
        {
            get
            {
                return _currentFragment ?? (_currentFragment = discoverFragment);
            }

            set
            {
                _currentFragment = value;
            }
        }

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            // Initialize SQLiteBattery
            SQLitePCL.Batteries_V2.Init();

            // SetupActionBar dereferences SupportActionBar, so it has to run after base.OnCreate
            // has set up the toolbar.
            SetupActionBar();

            // only replace frament if this is a new activity
            if (savedInstanceState == null)
            {
                var fragmentTransaction = SupportFragmentManager.BeginTransaction();
                // The cast requires the starting fragment to implement ITag. With saved state, the
                // fragment manager restores the previous fragment instead.
                fragmentTransaction.Replace(Resource.Id.content_frame, currentFragment, ((ITag)currentFragment).TAG);
                fragmentTransaction.Commit();
            }

            navigationView = FindViewById<NavigationView>(Resource.Id.nav_View);
            navigationView.SetNavigationItemSelectedListener(this);
            // Checks the first drawer entry to match the discover fragment that is shown at start.
            navigationView.Menu.GetItem(0).SetChecked(true);

            // display Developer items if this is a developer build
            if (Lorlatro.Common.Helpers.Settings.DeveloperMode)
            {
                navigationView.Menu.FindItem(Resource.Id.nav_refresh_data).SetVisible(true);
                navigationView.Menu.FindItem(Resource.Id.nav_update).SetVisible(true);
                navigationView.Menu.FindItem(Resource.Id.nav_check_user_info).SetVisible(true);
                navigationView.Menu.FindItem(Resource.Id.nav_layout_test).SetVisible(true);
            }

            TextView email = navigationView.GetHeaderView(0).FindViewById<TextView>(Resource.Id.header_text);
            if (email != null)
                email.Text = ViewModel.Email;

            // The drawer layout is optional. Without it no toggle is created.
            if (toggle == null)
            {
                var drawer = FindViewById<DrawerLayout>(Resource.Id.drawer_layout);

                if (drawer != null)
                {
                    toggle = new CustomActionBarDrawerToggle(this, drawer, Resource.String.open_drawer, Resource.String.close_drawer);
                    drawer.SetDrawerListener(toggle);
                    toggle.SyncState();
                }
            }

            // The back-stack listener is registered on every create, including a restore
            // with saved state, so OnBackStackChanged stays wired.
            SupportFragmentManager.AddOnBackStackChangedListener(this);

            if (savedInstanceState == null)
            {
                // On a new activity the back stack is empty, so the pop branch is skipped and the
                // call goes to the base implementation.
                OnSupportNavigateUp();

                // User is logged in so update current featured item
                JobServiceManager.RunJobService<UpdateCurrentFeatureJobService>(this, UpdateCurrentFeatureJobService.TAG, JobParameter.Default());
            }

            // A sign-out that a background job forces (the user check) reaches this screen as a
            // local broadcast.
            logOutReceiver = new LogOutReceiver();
            logOutReceiver.UserLoggedOut += LogOutReceiver_UserLoggedOut;
            // The action string must match the one the background sender broadcasts, or sign-outs
            // never reach this screen.
            Android.Support.V4.Content.LocalBroadcastManager.GetInstance(this).RegisterReceiver(logOutReceiver, new IntentFilter("com.Lorlatro.SurgeonApp.BROADCAST_LOG_OUT"));

            // This runs after the logout receiver is registered. The consent result is handled
            // under REQUESTCODE_CONSENT_FORM in OnActivityResult.
            if (ViewModel.UserNeedsToGiveConsent())
                ShowConsentForm();
        }

        protected override void OnResume()
        {
            base.OnResume();
            // LocaleChangeReceiver_UserChangedLocale puts this extra. Finish is requested, but the
            // rest of OnResume still runs because nothing returns here.
            if (Intent.GetBooleanExtra(ExtraKeys.FINISH_APPLICATION, false))
                Finish();

            // check if there was an unauthorized error for api
            // on back navigation which would cause a error screen to be displayed instead of unauthorized
            if (contentUpdateFinishedInBackground)
            {
                Intent i = new Intent(this, typeof(UnAuthorizedActivity));
                StartActivity(i);
                return;
            }

            // The receiver is registered once per instance, on the first resume, and OnDestroy
            // unregisters it.
            if (connectivityChangeReceiver == null)
            {
                connectivityChangeReceiver = new ConnectivityChangeReceiver();

                var intentfilter = new IntentFilter("android.net.conn.CONNECTIVITY_CHANGE");

                RegisterReceiver(connectivityChangeReceiver, intentfilter);
            }
        }

        public override bool OnPrepareOptionsMenu(IMenu menu)
        {
            return base.OnPrepareOptionsMenu(menu);
        }

        public override bool OnCreateOptionsMenu(IMenu menu)
        {
            MenuInflater.Inflate(Resource.Menu.main, menu);

            return true;
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            switch (item.ItemId)
            {
                case Resource.Id.nav_search:
                    var searchIntent = SearchActivity.GetStartIntent(this);
                    StartActivity(searchIntent);
                    break;
                default:
                    // Any item other than search goes to the drawer toggle, which handles the home
                    // button. Items the toggle does not consume fall through to the base class.
                    if (toggle.OnOptionsItemSelected(item))
                        return true;
                    break;
            }
            return base.OnOptionsItemSelected(item);
        }

        public override bool OnSupportNavigateUp()
        {
            // Pops one fragment level. OnBackStackChanged then restores the drawer icon once the
            // count reaches zero.
            if (SupportFragmentManager.BackStackEntryCount > 0)
            {
                SupportFragmentManager.PopBackStack();
                return true;
            }
            return base.OnSupportNavigateUp();
        }

        private void SetupActionBar()
        {
            // Sets the icon used for the home button; it needs SupportActionBar to be non-null at
            // this point.
            SupportActionBar.SetHomeAsUpIndicator(Resource.Drawable.AMBoard);
            appBarLayout = FindViewById<global::Android.Support.Design.Widget.AppBarLayout>(Resource.Id.app_bar_layout);
        }

        public void OnBackStackChanged()
        {
            // For example, pushing a taxon group fragment makes the count 1, which hides the
            // drawer icon and shows the up arrow; popping it makes the count 0 and brings the
            // drawer icon back.
            toggle.DrawerIndicatorEnabled = SupportFragmentManager.BackStackEntryCount == 0;
        }

        protected override void OnDestroy()
        {
            // Unregisters both receivers before base.OnDestroy, so neither one keeps delivering to
            // a destroyed activity.
            UnregisterReceiver(connectivityChangeReceiver);
            Android.Support.V4.Content.LocalBroadcastManager.GetInstance(this).UnregisterReceiver(logOutReceiver);

            base.OnDestroy();
        }

        public bool OnNavigationItemSelected(IMenuItem item)
        {
            switch (item.ItemId)
            {
                // Top-level destinations go through the ReplaceFragment override, with no
                // back-stack entry. The developer-only items below start background jobs instead
                // of changing the screen.
                case Resource.Id.nav_discover:
                    ReplaceFragment(discoverFragment, discoverFragment.TAG);
                    break;
                case Resource.Id.nav_browse_specialties:
                    ReplaceFragment(browseFragment, browseFragment.TAG);
                    break;
                case Resource.Id.nav_settings:
                    ReplaceFragment(settingsFragment, settingsFragment.TAG);
                    break;
                case Resource.Id.nav_downloads:
                    ReplaceFragment(downloadFragment, downloadFragment.TAG);
                    break;
                case Resource.Id.nav_refresh_data:
                    JobServiceManager.RunJobService<ContentUpdateJobService>(this, ContentUpdateJobService.TAG, JobParameter.Default());
                    break;
                case Resource.Id.nav_update:
                    JobServiceManager.RunJobService<UpdateCurrentFeatureJobService>(this, UpdateCurrentFeatureJobService.TAG, JobParameter.Default());
                    break;
                case Resource.Id.nav_check_user_info:
                    JobServiceManager.RunJobService<CheckUserJobService>(this, CheckUserJobService.TAG, JobParameter.Default());
                    break;
                case Resource.Id.nav_layout_test:
                    ReplaceFragment(layoutTestFragment, layoutTestFragment.TAG);
                    break;
            }

            // The drawer is closed after every selection, including the job items that leave the
            // screen unchanged.
            FindViewById<DrawerLayout>(Resource.Id.drawer_layout).CloseDrawer((int)GravityFlags.Start);

            // Track Menu selection
            LogManager.Shared?.SendEvent(Strings.AnalyticsCategoryMenu, Strings.AnalyticsActionMenuItemSelected, Strings.LabelForMenuAction(item.TitleFormatted.ToString(), currentFragment.Tag ));
            return true;
        }

        protected override void ReplaceFragment(Android.Support.V4.App.Fragment fragement, string tag)
        {
            // If the requested tag is already the current fragment's tag, nothing happens, so
            // picking the visible screen again creates no transaction.
            if (currentFragment.Tag != tag)
            {
                // Expands the app bar with animation so a newly shown screen does not start with
                // the toolbar collapsed.
                appBarLayout.SetExpanded(true, true);

                base.ReplaceFragment(fragement, tag);
                currentFragment = fragement;
            }
        }

        void LogOutReceiver_UserLoggedOut(object sender, SurgeonApp.Common.Helpers.LogOutReceiverEventArgs e)
        {
            // display generic toast if activity is not in the foreground
            // this should only happen if user logs out when trying to run background task
            if (!Constant.IsAppInForeground(this))
            {
                var notificationBuilder = new Notification.BigTextStyle();
                notificationBuilder.BigText(e.Message);

                var notification = new Notification.Builder(this)
                    .SetContentIntent(PendingIntent.GetActivity(this, 0, new Intent(this, typeof(StartPage)), 0))
                    .SetSmallIcon(Resource.Drawable.ic_notification)
                    .SetTicker(e.Message)
                    .SetContentTitle(e.Title)
                    .SetContentText(e.Message)
                    .SetStyle(notificationBuilder)
                    .SetAutoCancel(true)
                    .Build();

                var manager = (Android.App.NotificationManager)GetSystemService(NotificationService);
                manager.Notify(0, notification);

                return;
            }
            // In the foreground, the unauthorized screen is opened on the UI thread whatever
            // thread called this. ClearTop and the message extras are set, and this activity
            // finishes.
            RunOnUiThread(() =>
            {
                Intent i = new Intent(this, typeof(UnAuthorizedActivity));
                i.SetFlags(ActivityFlags.ClearTop);
                i.PutExtra(ExtraKeys.DISPLAY_TEXT, e.Message);
                i.PutExtra(ExtraKeys.DISPLAY_TEXT_AS_OK_MESSAGE, e.DisplayMessage);
                StartActivity(i);
                Finish();
            });
        }

        void LocaleChangeReceiver_UserChangedLocale(object sender, EventArgs e)
        {
            var intent = new Intent(this.ApplicationContext, typeof(MainActivity));
            intent.AddFlags(ActivityFlags.ClearTop);
            intent.PutExtra(ExtraKeys.FINISH_APPLICATION, true);
            this.StartActivity(intent);
        }

        protected override void OnActivityResult(int requestCode, [GeneratedEnum] Result resultCode, Intent data)
        {
            switch (requestCode)
            {
                // An OK result from the logout or unauthorized screen goes through the same
                // sign-out path. message_logged_out is used as both the title and the message, and
                // DisplayMessage is false.
                case Constants.REQUESTCODE_LOG_OUT:
                case Constants.REQUESTCODE_UNAUTHORIZED:
                    if (resultCode == Result.Ok)
                    {
                        var loggedOutArgs = new SurgeonApp.Common.Helpers.LogOutReceiverEventArgs
                        {
                            DisplayMessage = false,
                            Title = Resources.GetString(Resource.String.message_logged_out),
                            Message = Resources.GetString(Resource.String.message_logged_out)
                        };
                        LogOutReceiver_UserLoggedOut(this, loggedOutArgs);
                    }
                    break;
                // Only Result.Ok records consent. Any other result, such as backing out of the
                // form, signs the user out. Both outcomes send an analytics event and dispatch it
                // at once.
                case Constants.REQUESTCODE_CONSENT_FORM:
                    if (resultCode == Result.Ok)
                    {
                        // User has accepted consent form
                        ViewModel.SetUserHasGivenConsent();
                        LogManager.Shared?.SendEvent(Strings.AnalyticsCategoryConsentForm, Strings.AnalyticsActionAgree);
                        LogManager.Shared?.Dispatch();
                    }
                    else
                    {
                        // user cancelled so log out
                        OnLogout();

                        LogManager.Shared?.SendEvent(Strings.AnalyticsCategoryConsentForm, Strings.AnalyticsActionCancel);
                        LogManager.Shared?.Dispatch();
                    }
                    break;
                default:
                    // Other request codes, such as the content-update request, go to the base
                    // implementation.
                    base.OnActivityResult(requestCode, resultCode, data);
                    break;
            }
        }

        void ShowConsentForm()
        {
            Intent i = new Intent(this, typeof(ConsentActivity));
            i.PutExtra(ExtraKeys.DISPLAY_TEXT, "Logging out");
            StartActivityForResult(i, Constants.REQUESTCODE_CONSENT_FORM);
        }

        #region MainActivityNavigationManager
        public void OnSpecialtySelected(Taxa specialty, ViewType viewType)
        {
            // The "lorlatro" specialty id skips the taxon-group level and opens the full asset list
            // directly.
            if (specialty.Id == "lorlatro")
            {
                GroupedAssetListFragment fragment = GroupedAssetListFragment.ViewAllTaxaInstance(specialty, viewType);
                ReplaceFragmentAddToBackStack(fragment, fragment.TAG);
                return;
            }
            TaxonGroupFragment taxonGroupFragment = TaxonGroupFragment.NewInstance(specialty);
            ReplaceFragmentAddToBackStack(taxonGroupFragment, taxonGroupFragment.TAG);
        }

        public void OnTaxonGroupSelected(TaxonGroup taxonGroup, Taxa specialty, ViewType viewType)
        {
            // A group whose id matches the specialty's id skips the taxa level and opens the
            // specialty's asset list directly.
            if (taxonGroup.Id == specialty.Id)
            {
                OnTaxaSelected(specialty, viewType);
                return;
            }
            TaxaFragment taxaFragment = TaxaFragment.NewInstance(taxonGroup, specialty);
            ReplaceFragmentAddToBackStack(taxaFragment, taxaFragment.TAG);
        }

        public void OnTaxaSelected(Taxa taxa, ViewType viewType)
        {
            GroupedAssetListFragment fragment = GroupedAssetListFragment.ViewAllSpecialtyInstance(taxa, viewType);
            ReplaceFragmentAddToBackStack(fragment, fragment.TAG);
        }

        /// <summary>
        /// For IndicationLibrary and Videos the asset types are awaited, so the fragment is pushed
        /// only when that result arrives. All other cases push right away.
        /// </summary>
        public async void OnViewAllSelected(ViewType viewType, string assetType, string sectionName)
        {
            BaseFragment fragment;
            switch (viewType)
            {
                case ViewType.Feature:
                    fragment = GroupedFeatureListFragment.NewInstance(viewType);
                    break;
                case ViewType.IndicationLibrary:
                case ViewType.Videos:
                    var assetTypes = await Lists.Shared?.GetPrioritizedSubsetOfVideoTypes();
                    fragment = GroupedAssetListFragment.NewInstance(viewType, assetTypes.ToArray(), sectionName);
                    break;
                case ViewType.SalesTool:
                    fragment = GroupedAssetListFragment.NewInstance(viewType);
                    break;
                case ViewType.CompanyInformation:
                    // CompanyInformation, Downloads, RecentsCategory and the default case all wrap
                    // the assetType string in an AssetType with that Id.
                    fragment = GroupedAssetListFragment.NewInstance(viewType, new AssetType { Id = assetType }, sectionName);
                    break;
                case ViewType.Downloads:
                    fragment = GroupedAssetListFragment.NewInstance(viewType, new AssetType { Id = assetType }, sectionName);
                    break;
                case ViewType.RecentsCategory:
                    fragment = GroupedAssetListFragment.NewInstance(viewType, new AssetType { Id = assetType }, sectionName);
                    break;
                case ViewType.Collection:
                    // Collections get a vertical collection list with no extra filter arguments.
                    fragment = CollectionListFragment.NewInstance(CollectionListFragment.VERTICAL, viewType, null, null);
                    break;
                default:
                    fragment = GroupedAssetListFragment.NewInstance(viewType, new AssetType { Id = assetType }, sectionName);
                    break;
            }

            ReplaceFragmentAddToBackStack(fragment, fragment.TAG);
        }

        public void OnAssetGroupSelected(AssetGroup assetGroup, Taxa taxa, string keywords, ViewType viewType)
        {
            // With a taxa, the asset list is scoped to that taxa. Without one, it is scoped by the
            // view type.
            if (taxa != null)
            {
                GroupedAssetListFragment fragment = GroupedAssetListFragment.NewInstance(taxa, assetGroup);
                ReplaceFragmentAddToBackStack(fragment, fragment.TAG);
            }
            else
            {
                GroupedAssetListFragment fragment = GroupedAssetListFragment.NewInstance(assetGroup, viewType);
                ReplaceFragmentAddToBackStack(fragment, fragment.TAG);
            }

            // Track Menu selection
            var screenName = Strings.ScreenName(viewType);
            // The label reads assetGroup.Title and assetGroup.Id, so assetGroup must not be null.
            LogManager.Shared?.SendEvent(Strings.AnalyticsCategoryResourcesList, Strings.AnalyticsActionViewAll, Strings.LabelForViewAll(assetGroup.Title, assetGroup.Id, screenName));
        }

        public void OnSalesResourceSectionSelected(SalesResourceSectionItem section)
        {
            // Collection sections open the collection group list. Every other section type opens
            // an asset list limited to that section's asset types.
            switch (section.SectionType)
            {
                case ResourceType.Collection:
                    CollectionGroupListFragment fragment = CollectionGroupListFragment.NewInstance(ViewType.SalesTool, Resources.GetString(Resource.String.MENU_SALES_TOOLS_LIBRARY));
                    ReplaceFragmentAddToBackStack(fragment, fragment.TAG);
                    break;
                default:
                    GroupedAssetListFragment listFragment = GroupedAssetListFragment.NewInstance(ViewType.SalesTool, section.AssetTypes.ToArray(), section, Resources.GetString(Resource.String.MENU_SALES_TOOLS_LIBRARY));
                    ReplaceFragmentAddToBackStack(listFragment, listFragment.TAG);
                    break;
            }

            LogManager.Shared?.SendEvent(Strings.AnalyticsCategoryDiscover, Strings.AnalyticsCategoryQuickLinks, section.Title);
        }

        public void OnViewAllCollectionsSelected(ViewType viewType)
        {
            CollectionGroupListFragment fragment = CollectionGroupListFragment.NewInstance(viewType, Resources.GetString(Resource.String.COLLECTION_LIBRARY));
            ReplaceFragmentAddToBackStack(fragment, fragment.TAG);
        }
        #endregion

        #region OnSettingsItemSelectedListener
        public void OnShowPrivacySelected()
        {
            PrivacyFragment privacyFragment = PrivacyFragment.NewInstance();
            ReplaceFragmentAddToBackStack(privacyFragment, privacyFragment.TAG);
        }

        public void OnShowVideoQualitySelected()
        {
            VideoQualityFragment videoFragment = VideoQualityFragment.NewInstance();
            ReplaceFragmentAddToBackStack(videoFragment, videoFragment.TAG);
        }

        public void OnUpdateAppContentSelected()
        {
            Intent intent = new Intent(this, typeof(ContentUpdateActivity));
            intent.PutExtra(ExtraKeys.IS_MANUAL_CONTENT_UPDATE, true);
            // The flag marks this as an update the user asked for. The result comes back under
            // REQUESTCODE_UPDATE_CONTENT.
            StartActivityForResult(intent, Constants.REQUESTCODE_UPDATE_CONTENT);
        }

        public void OnLogout()
        {
            Intent i = new Intent(this, typeof(LogoutActivity));
            i.PutExtra(ExtraKeys.DISPLAY_TEXT, "Logging out");
            // The result comes back under REQUESTCODE_LOG_OUT, where Result.Ok leads into the
            // sign-out path.
            StartActivityForResult(i, Constants.REQUESTCODE_LOG_OUT);
        }
        #endregion

        public void OnDisplayAssetDetailSelected(AssetItem asset, ViewType viewType)
        {
            // The detail screen gets the asset id, its position and the Main origin marker.
            Intent intent = AssetDetailActivity.GetStartIntent(this, asset.Id, asset.Position, ExtraFromString.Main);
            StartActivity(intent);
        }
        public void OnDisplayCollectionSelected(Collection collection)
        {
            Intent intent = CollectionDetailActivity.GetStartIntent(this, collection.Id, ExtraFromString.Main);
            StartActivity(intent);
        }

        public void OnDisplayFeatureSelected(Feature feature)
        {
            switch (feature.FeatureItemType)
            {
                case FeatureItemType.Asset:
                    // The last argument is true only for IncrediblyEasyMoment features. Item types
                    // other than Asset and Collection start nothing.
                    Intent assetIntent = AssetDetailActivity.GetStartIntent(this, feature.AssetId, feature.Position, ExtraFromString.Main, feature.FeatureTypeId == (int)FeatureType.IncrediblyEasyMoment);
                    StartActivity(assetIntent);
                    break;
                case FeatureItemType.Collection:
                    Intent collectionIntent = CollectionDetailActivity.GetStartIntent(this, feature.CollectionId, ExtraFromString.Main);
                    StartActivity(collectionIntent);
                    break;
            }
        }
    }
}
