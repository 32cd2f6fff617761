/*
 * Builds the Discover screen as a fragment whose sections each bind one or more view-model
 * observables to views and RecyclerView adapters. InflateLayout is the single entry point for
 * building the view: it runs from OnCreateView and again on every configuration change, clearing
 * the shared disposibleBag and re-running each Setup method so every subscription is tied to the
 * current views. Taps reach the host activity through a weak reference that OnAttach sets, so
 * OnAttach must run before any click handler fires. A NotificationManager stream of build-status
 * events triggers view-model refreshes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using System.Threading;
using Android.Content;
using Android.Content.Res;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Runtime;
using Android.Support.V4.Content;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Widget;
using Lorlatro.Common.Helpers;
using Lorlatro.Common.Interfaces;
using Lorlatro.Common.Models;
using SurgeonApp.Common.Constants;
using SurgeonApp.Common.Helpers;
using SurgeonApp.Common.Managers;
using SurgeonApp.Common.ViewModels;
using SurgeonApp.Droid.Adapters;
using SurgeonApp.Droid.Helpers;
using SurgeonApp.Droid.Interfaces;
using SurgeonApp.Droid.ViewModels;
using SurgeonApp.Droid.Views;
using static Lorlatro.Common.Interfaces.ManagerBase<SurgeonApp.Common.Managers.LogManager>;

namespace SurgeonApp.Droid.Fragments
{
	/// <summary>
	/// Relies on the base class for disposibleBag, isListView, staggeredLayoutManager and
	/// mMessageGroup; the view model comes from the shared ViewModelLocator, so its state outlives
	/// this fragment.
	/// </summary>
	public class DiscoverFragment : BaseRecyclerViewFragment
	{
		public override string TAG => "DiscoverFragment";

		/// <summary>
		/// Writes are discarded; the getter always returns the Discover screen constant, which
		/// every SendEvent call below uses as its category.
		/// </summary>
		public override string AnalyticsKey {
			get => Common.Constants.Strings.AnalyticsScreenDiscover;
			set { }
		}

		public override string NavigationTitle => ViewModel.NavigationTitle;

		public DiscoverViewModel ViewModel { get; private set; }

		/// <summary>
		/// Bundle key written by NewInstance and read back in OnCreate; both sides must use the
		/// same key.
		/// </summary>
		private const string ARG_NUMBER_ITEMS_TO_DISPLAY = "numberItemsToDisplay";

		/// <summary>
		/// Holds the host activity without keeping it alive; it is assigned only in OnAttach, and
		/// most handlers check IsAlive before casting Target to the listener.
		/// </summary>
		private WeakReference weakListenerRefernce;

		/// <summary>
		/// The item count travels in the arguments Bundle rather than a field, so it survives
		/// fragment recreation; with no argument it defaults to 10.
		/// </summary>
		public static DiscoverFragment NewInstance(int numberToDisplay = 10)
		{
			DiscoverFragment fragment = new DiscoverFragment();
			Bundle args = new Bundle();
			args.PutInt(ARG_NUMBER_ITEMS_TO_DISPLAY, numberToDisplay);
			fragment.Arguments = args;
			return fragment;
		}

		/// <summary>
		/// The view model is shared, so its event handlers are removed when this instance is
		/// finalized rather than at any lifecycle callback.
		/// </summary>
		~DiscoverFragment()
		{
			ViewModel?.RemoveEventHandlers();
		}

		/// <summary>
		/// Fails fast with NotSupportedException if the host does not implement
		/// IAssetListNavigationListener, because every click handler casts the weak target to that
		/// interface.
		/// </summary>
		public override void OnAttach(Context context)
		{
			base.OnAttach(context);
			if (context is IAssetListNavigationListener)
			{
				weakListenerRefernce = new WeakReference(context);
			}
			else
			{
				throw new NotSupportedException(context.ToString() + " must implement IAssetListNavigationListener");
			}
		}

		public override void OnCreate(Bundle savedInstanceState)
		{
			base.OnCreate(savedInstanceState);
			HasOptionsMenu = true;
			// Keeps this instance across activity recreation; configuration changes are instead
			// handled by re-inflating in OnConfigurationChanged.
			RetainInstance = true;
			ViewModel = ViewModelLocator.Shared.Discover;
			// When there are no arguments, NumberOfItemsToDisplay keeps whatever value the shared
			// view model already had.
			if (Arguments != null)
			{
				ViewModel.NumberOfItemsToDisplay = Arguments.GetInt(ARG_NUMBER_ITEMS_TO_DISPLAY);
			}
			// Runs after the count is set, so the first load already uses the requested number of
			// items.
			ViewModel.RefreshData();
		}

		public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
			// A bare FrameLayout acts as a stable root, so OnConfigurationChanged can swap the
			// inflated content inside it without replacing the fragment's view.
			FrameLayout layout = new FrameLayout(Activity);
			InflateLayout(inflater, layout);
			return layout;
		}

		public override void OnConfigurationChanged(Configuration newConfig)
		{
			base.OnConfigurationChanged(newConfig);
			LayoutInflater inflater = LayoutInflater.From(Activity);
			// View is the FrameLayout returned by OnCreateView, which is why the cast to ViewGroup
			// holds.
			InflateLayout(inflater, (ViewGroup)View);
		}

		void InflateLayout(LayoutInflater inflater, ViewGroup viewGroup)
		{
			// Old section views are removed first so a re-inflate does not stack a second copy of
			// the layout inside the root.
			viewGroup.RemoveAllViewsInLayout();
			// Emptied before the Setup methods below add their subscriptions, so each inflate
			// registers one fresh set bound to the new views.
			disposibleBag.Clear();
			// Inflating with a non-null root attaches the layout and returns the root itself, so
			// the FindViewById calls below search the new content.
			var view = inflater.Inflate(Resource.Layout.fragment_discover, viewGroup);

			mMessageGroup = view.FindViewById<LinearLayout>(Resource.Id.fragment_discover_message);

			// Only BuildStatusMessageEventArgs pass the filter, and handling runs on the current
			// synchronization context so view-model refreshes start from the UI thread.
			disposibleBag.Add(ManagerBase<NotificationManager>.Shared.Observable()
				.ObserveOn(SynchronizationContext.Current)
				.Where(type => type is BuildStatusMessageEventArgs)
				.Subscribe(type => {
					switch (((BuildStatusMessageEventArgs)type).Status)
					{
						// Started and error broadcasts fall through to a bare break and change
						// nothing; any other status string is ignored as well.
						case "com.Lorlatro.SurgeonApp.BROADCAST_STARTED":
						case "com.Lorlatro.SurgeonApp.BROADCAST_ERROR":
							break;
						case "com.Lorlatro.SurgeonApp.BROADCAST_COMPLETED":
							// A completed feature build refreshes with the AssetContentUpdated
							// refresh type; any other completed build does a plain RefreshData.
							if (type is FeatureBuildEventArgs)
							{
								ViewModel.RefreshData(DiscoverViewModel.RefreshType.AssetContentUpdated);
							}
							else
							{
								ViewModel.RefreshData();
							}
							break;
					}
				}));

			// Setup order matters for the inherited staggeredLayoutManager field: both
			// SetupWhatsNewListSection and SetupWPSATASection assign it, and because WPSATA runs
			// later, its grid manager is the one left in the field.
			SetupSalesResources(view);
			SetupWhatsNewFeaturedSection(view);
			SetupWhatsNewListSection(view);
			SetupWPSATASection(view);
			SetupSosResearchSection(view);
			SetupUpdatedVideoslistSection(view);
			SetupNewUpdatedTechniqueGuides(view);
			SetupPatientEducationAnimation(view);
		}

		private void SetupWhatsNewFeaturedSection(View view)
		{
			var featuredCardView = view.FindViewById<CardView>(Resource.Id.discover_featured);
			var imageView = view.FindViewById<FeaturedImageView>(Resource.Id.discover_featured_image_view);
			var dayText = view.FindViewById<TextView>(Resource.Id.discover_featured_text_day);
			var durationText = view.FindViewById<TextView>(Resource.Id.discover_featured_text_duration);
			var itemCountText = view.FindViewById<TextView>(Resource.Id.discover_featured_text_item_count);
			var monthText = view.FindViewById<TextView>(Resource.Id.discover_featured_text_month);
			var titleText = view.FindViewById<TextView>(Resource.Id.discover_featured_text_title);
			var contentText = view.FindViewById<TextView>(Resource.Id.discover_featured_text_content);

			string itemLabel = view.Context.GetString(Resource.String.FEATURE_ITEM_COUNT_LABEL) + ": ";
			string itemsLabel = view.Context.GetString(Resource.String.FEATURE_ITEMS_COUNT_LABEL) + ": ";
			WeakReference imageView_weak = new WeakReference(imageView);
			WeakReference featuredCardView_weak = new WeakReference(featuredCardView);
			// The card gets a single Click handler that invokes whatever this captured variable
			// holds, so each new feature emission only reassigns featureClick and taps always open
			// the latest feature.
			Action featureClick = null;
			featuredCardView.Click += (sender, e) => featureClick?.Invoke();

			disposibleBag.Add(ViewModel.FeaturedItemObservable()
				.ObserveOn(SynchronizationContext.Current)
				.Where(item => item != null)
				.Subscribe(feature =>
				{
					// Unlike the list handlers, this closure does not check
					// weakListenerRefernce.IsAlive before using its target.
					featureClick = () =>
					{
						(weakListenerRefernce.Target as IAssetListNavigationListener).OnDisplayFeatureSelected(feature);
						Shared?.SendEvent(AnalyticsKey, Common.Constants.Strings.AnalyticsActionViewed, Common.Constants.Strings.LabelForFeature(feature, "Section:SADiscoverSectionFeaturedItem"));
					};

					// A new token source is created for each feature, and its token goes with the
					// thumbnail request to Images.SetImage.
					CancellationTokenSource source = new CancellationTokenSource();
					Images.SetImage(imageView_weak.Target as FeaturedImageView, feature.FileType, feature.ThumbnailUrl, source.Token);

					dayText.Text = feature.DayString;
					monthText.Text = feature.MonthString.ToUpper();
					titleText.TextFormatted = feature.DisplayTitle.GetFormattedTextFromMarkdown();

					// Content is only replaced when the feature has non-blank text and the layout
					// actually contains the content TextView.
					if (contentText != null && !string.IsNullOrWhiteSpace(feature.Content))
						contentText.TextFormatted = feature.Content.GetFormattedTextFromMarkdown();

					// Assets show a duration and collections show an item count; the other label
					// keeps whatever visibility the layout gave it.
					if (feature.FeatureItemType == FeatureItemType.Asset)
					{
						durationText.Text = feature.DurationString;
						durationText.Visibility = ViewStates.Visible;
					}
					else if (feature.FeatureItemType == FeatureItemType.Collection)
					{
						// Only counts above 1 use the plural label. For example, ItemCount 3 gives
						// the items label followed by "3", while 1 or 0 gives the singular label
						// followed by that number.
						itemCountText.Text = $"{(feature.ItemCount > 1 ? itemsLabel : itemLabel)}{feature.ItemCount}";
						itemCountText.Visibility = ViewStates.Visible;
					}
				}));
		}

		private void SetupWhatsNewListSection(View view)
		{
			// Every tap is ignored once the host activity has been collected; otherwise it opens
			// the feature and sends a Viewed event tagged with the What's New section.
			var adapter = new FeatureListAdapter((item, arg2) => {
				if (weakListenerRefernce.IsAlive)
				{
					(weakListenerRefernce.Target as IAssetListNavigationListener).OnDisplayFeatureSelected(item);
					Shared?.SendEvent(AnalyticsKey, Common.Constants.Strings.AnalyticsActionViewed, Common.Constants.Strings.LabelForFeature(item, "Section:SADiscoverSectionWhatsNew"));
				}
			}, Resource.Layout.list_item_feature_view);

			var viewAllTextView = view.FindViewById<TextView>(Resource.Id.fragment_discover_section_recent_view_all);
			// Shown by default, then hidden or shown again by ShowWhatsNewListViewMoreObservable.
			viewAllTextView.Visibility = ViewStates.Visible;
			viewAllTextView.Click += (sender, e) => {
				if (weakListenerRefernce.IsAlive)
				{
					(weakListenerRefernce.Target as IAssetListNavigationListener).OnViewAllSelected(ViewType.Feature, null, Resources.GetString(Resource.String.discover_view_all_whats_new));
					Shared?.SendEvent(AnalyticsKey, Common.Constants.Strings.AnalyticsActionViewAll, Resources.GetString(Resource.String.discover_view_all_whats_new));
				}
			};

			WeakReference viewAllTextView_weak = new WeakReference(viewAllTextView);
			disposibleBag.Add(ViewModel.ShowWhatsNewListViewMoreObservable()
				.ObserveOn(SynchronizationContext.Current)
					.Subscribe(showViewMore => {
						if (viewAllTextView_weak.IsAlive)
						{
							(viewAllTextView_weak.Target as TextView).Visibility = showViewMore ? ViewStates.Visible : ViewStates.Gone;
						}
				})
			);

			disposibleBag.Add(ViewModel.WhatsNewItemsObservable()
				.ObserveOn(SynchronizationContext.Current)
				.Where(list => list != null && list.Any())
				.Subscribe(list => {
						// The Where filter guarantees at least one item, so RemoveAt(0) cannot
						// throw. A one-item list becomes empty here, because that item is already
						// shown on the featured card.
						var newList = list.ToList();
						// Removing the first feature item displayed in the What's New feature slider.
						newList.RemoveAt(0);
						adapter.SetItems(newList, false);
					})
				);

			// Horizontal scrolling with one row in list mode or two rows otherwise; the result is
			// stored in the inherited field, which SetupWPSATASection later replaces.
			staggeredLayoutManager = new StaggeredGridLayoutManager(isListView ? 1 : 2, StaggeredGridLayoutManager.Horizontal);

			var recyclerView = view.FindViewById<RecyclerView>(Resource.Id.fragment_discover_section_recent_recycle_view);
			recyclerView.HasFixedSize = true;
			recyclerView.SetLayoutManager(staggeredLayoutManager);
			var dividerItemDecoration = new DividerItemDecoration(Context, LinearLayoutManager.Horizontal);
			var dividerDrawable = ContextCompat.GetDrawable(Context, Resource.Drawable.abc_list_divider_material);
			dividerItemDecoration.SetDrawable(dividerDrawable);
			recyclerView.AddItemDecoration(dividerItemDecoration);
			recyclerView.SetAdapter(adapter);
		}

		private void SetupSosResearchSection(View view)
		{
			var adapter = new FeatureListAdapter((item, arg2) =>
			{
				if (weakListenerRefernce.IsAlive)
				{
					(weakListenerRefernce.Target as IAssetListNavigationListener).OnDisplayFeatureSelected(item);
					Shared?.SendEvent(AnalyticsKey, Common.Constants.Strings.AnalyticsActionViewed, Common.Constants.Strings.LabelForFeature(item, "Section:SADiscoverSectionSOS"));
				}
			}, Resource.Layout.list_item_sos_feature_view);

			// The SOS section always uses a single horizontal row, because the view model emits
			// one item at a time.
			var staggeredGridLayoutManager = new StaggeredGridLayoutManager(1, StaggeredGridLayoutManager.Horizontal);
			var recyclerView = view.FindViewById<RecyclerView>(Resource.Id.fragment_discover_section_sos_recycle_view);
			recyclerView.SetLayoutManager(staggeredGridLayoutManager);
			recyclerView.SetAdapter(adapter);

			var restrictedContent = view.FindViewById<LinearLayout>(Resource.Id.fragment_discover_section_sos_content);
			WeakReference restrictedContent_weak = new WeakReference(restrictedContent);
			// The whole SOS container is hidden when the view model reports no research items.
			disposibleBag.Add(ViewModel.IsSosResearchEmptyObservable()
				.ObserveOn(SynchronizationContext.Current)
					.Subscribe(isEmpty => { 
						var layout = restrictedContent_weak.Target as LinearLayout;
						if (layout != null)
							layout.Visibility = isEmpty ? ViewStates.Gone : ViewStates.Visible;
				})
			);

			disposibleBag.Add(ViewModel.SosResearchItemsObservable()
				.ObserveOn(SynchronizationContext.Current)
				.Where(item => item != null)
				.Subscribe(sositem => {
					var layout_ = restrictedContent_weak.Target as LinearLayout;
					// Each emitted item replaces the adapter contents with a one-element list, and
					// the container is made visible again even if the empty stream hid it earlier.
					adapter.SetItems(new List<Feature> { sositem }, false);
					if (layout_ != null)
						layout_.Visibility = ViewStates.Visible;
				})
			);
		}

		private void SetupUpdatedVideoslistSection(View view)
		{
			var adapter = new DiscoverSectionsListAdapter(Activity, null, (item, arg2) => {
				if (weakListenerRefernce.IsAlive)
				{
					(weakListenerRefernce.Target as IAssetListNavigationListener).OnDisplayAssetDetailSelected(item, ViewModel.ViewType);
					Shared?.SendEvent(AnalyticsKey, Common.Constants.Strings.AnalyticsActionViewed, Common.Constants.Strings.LabelForAssetDetails(item, "Section:SADiscoverSectionVideo"));
				}
			}, Resource.Layout.list_item_discover_video);

			var viewAllTextView = view.FindViewById<TextView>(Resource.Id.fragment_discover_section_video_view_all);
			// Marshalled through Device.InvokeOnUiThread before
			// ShowLatestVideosListViewMoreObservable takes over the visibility.
			Device.InvokeOnUiThread(() => {
				viewAllTextView.Visibility = ViewStates.Visible;
			});

			viewAllTextView.Click += (sender, e) => {
				if (weakListenerRefernce.IsAlive)
				{
					(weakListenerRefernce.Target as IAssetListNavigationListener).OnViewAllSelected(ViewType.Videos, null, Resources.GetString(Resource.String.discover_view_all_latest_Vids));
					Shared?.SendEvent(AnalyticsKey, Common.Constants.Strings.AnalyticsActionViewAll, Resources.GetString(Resource.String.discover_view_all_latest_Vids));
				}
			};

			WeakReference viewAllTextView_weak = new WeakReference(viewAllTextView);
			disposibleBag.Add(ViewModel.ShowLatestVideosListViewMoreObservable()
				.ObserveOn(SynchronizationContext.Current)
					.Subscribe(showViewMore => {
						var textView = viewAllTextView_weak.Target as TextView;
						if (textView != null)
							textView.Visibility = showViewMore ? ViewStates.Visible : ViewStates.Gone;
					})
				);

			// Empty or null lists are filtered out, so the adapter keeps its previous videos
			// instead of being cleared.
			disposibleBag.Add(ViewModel.LatestVideosItemsObservable()
				.ObserveOn(SynchronizationContext.Current)
				.Where(list => list != null && list.Any())
				.Subscribe(list => { adapter.SetItems(list); })
				);

			var staggeredGridLayoutManager = new StaggeredGridLayoutManager(isListView ? 1 : 2, StaggeredGridLayoutManager.Horizontal);

			var recyclerView = view.FindViewById<RecyclerView>(Resource.Id.fragment_discover_section_video_recycle_view);
			recyclerView.HasFixedSize = true;
			recyclerView.SetLayoutManager(staggeredGridLayoutManager);
			var dividerItemDecoration = new DividerItemDecoration(Context, LinearLayoutManager.Horizontal);
			var dividerDrawable = ContextCompat.GetDrawable(Context, Resource.Drawable.abc_list_divider_material);
			dividerItemDecoration.SetDrawable(dividerDrawable);
			recyclerView.AddItemDecoration(dividerItemDecoration);
			recyclerView.SetAdapter(adapter);
		}

		private void SetupNewUpdatedTechniqueGuides(View view)
		{
			var adapter = new DiscoverSectionsListAdapter(Activity, null, (item, arg2) => {
				if (weakListenerRefernce.IsAlive)
				{
					(weakListenerRefernce.Target as IAssetListNavigationListener).OnDisplayAssetDetailSelected(item, ViewModel.ViewType);
					Shared?.SendEvent(AnalyticsKey, Common.Constants.Strings.AnalyticsActionViewed, Common.Constants.Strings.LabelForAssetDetails(item, "Section:SADiscoverSectionTechniqueGuides"));
				}
			}, Resource.Layout.list_item_discover_technique_guide);

			var viewAllTextView = view.FindViewById<TextView>(Resource.Id.fragment_discover_section_technique_guide_view_all);
			Device.InvokeOnUiThread(() => {
				viewAllTextView.Visibility = ViewStates.Visible;
			});

			viewAllTextView.Click += (sender, e) => {
				if (weakListenerRefernce.IsAlive)
				{
					(weakListenerRefernce.Target as IAssetListNavigationListener).OnViewAllSelected(ViewType.AssetGroupDetails, SAFileType.SurgicalTechniqueGuideAssetTypeId, Resources.GetString(Resource.String.discover_view_all_technique_guides));
					Shared?.SendEvent(AnalyticsKey, Common.Constants.Strings.AnalyticsActionViewAll, Resources.GetString(Resource.String.discover_view_all_technique_guides));
				}
			};

			WeakReference viewAllTextView_weak = new WeakReference(viewAllTextView);
			disposibleBag.Add(ViewModel.ShowTechniqueGuideListViewMoreObservable()
				.ObserveOn(SynchronizationContext.Current)
					.Subscribe(showViewMore => {
						var textView = viewAllTextView_weak.Target as TextView;
						if (textView != null)
							textView.Visibility = showViewMore ? ViewStates.Visible : ViewStates.Gone;
					})
				);

			disposibleBag.Add(ViewModel.TechniqeGuideItemsObservable()
				.ObserveOn(SynchronizationContext.Current)
				.Where(list => list != null && list.Any())
				.Subscribe(list => { adapter.SetItems(list); })
				);

			var staggeredGridLayoutManager = new StaggeredGridLayoutManager(isListView ? 1 : 2, StaggeredGridLayoutManager.Horizontal);

			var recyclerView = view.FindViewById<RecyclerView>(Resource.Id.fragment_discover_section_technique_guide_recycle_view);
			recyclerView.HasFixedSize = true;
			var dividerItemDecoration = new DividerItemDecoration(Context, LinearLayoutManager.Horizontal);
			var dividerDrawable = ContextCompat.GetDrawable(Context, Resource.Drawable.abc_list_divider_material);
			dividerItemDecoration.SetDrawable(dividerDrawable);
			recyclerView.AddItemDecoration(dividerItemDecoration);
			// The layout manager is set after the divider decoration here, which is the reverse of
			// the other sections; the resulting configuration is the same.
			recyclerView.SetLayoutManager(staggeredGridLayoutManager);
			recyclerView.SetAdapter(adapter);
		}

		private void SetupPatientEducationAnimation(View view)
		{
			var adapter = new DiscoverSectionsListAdapter(Activity, null, (item, arg2) => {
				if (weakListenerRefernce.IsAlive)
				{
					(weakListenerRefernce.Target as IAssetListNavigationListener).OnDisplayAssetDetailSelected(item, ViewModel.ViewType);
					Shared?.SendEvent(AnalyticsKey, Common.Constants.Strings.AnalyticsActionViewed, Common.Constants.Strings.LabelForAssetDetails(item, "Section:SADiscoverSectionPatientEdAnimations"));
				}
			}, Resource.Layout.list_item_discover_video);

			var viewAllTextView = view.FindViewById<TextView>(Resource.Id.fragment_discover_section_patient_education_view_all);
			Device.InvokeOnUiThread(() => {
				viewAllTextView.Visibility = ViewStates.Visible;
			});

			viewAllTextView.Click += (sender, e) => {
				if (weakListenerRefernce.IsAlive)
				{
					(weakListenerRefernce.Target as IAssetListNavigationListener).OnViewAllSelected(ViewType.VideosGroupDetails, SAFileType.PatientEducationAnimationAssetTypeId, Resources.GetString(Resource.String.discover_view_all_patient_educatin_animations));
					Shared?.SendEvent(AnalyticsKey, Common.Constants.Strings.AnalyticsActionViewAll, Resources.GetString(Resource.String.discover_view_all_patient_educatin_animations));
				}
			};

			WeakReference viewAllTextView_weak = new WeakReference(viewAllTextView);
			disposibleBag.Add(ViewModel.ShowPatientEducationListViewMoreObservable()
				.ObserveOn(SynchronizationContext.Current)
					.Subscribe(showViewMore => {
						if (viewAllTextView_weak.IsAlive)
							(viewAllTextView_weak.Target as TextView).Visibility = showViewMore ? ViewStates.Visible : ViewStates.Gone;
					})
				);

			disposibleBag.Add(ViewModel.PatientEducationAnimationItemsObservable()
				.ObserveOn(SynchronizationContext.Current)
				.Where(list => list != null && list.Any())
				.Subscribe(list => { adapter?.SetItems(list); })
				);


			var staggeredGridLayoutManager = new StaggeredGridLayoutManager(isListView ? 1 : 2, StaggeredGridLayoutManager.Horizontal);

			var recyclerView = view.FindViewById<RecyclerView>(Resource.Id.fragment_discover_section_patient_education_recycle_view);
			recyclerView.HasFixedSize = true;
			recyclerView.SetLayoutManager(staggeredGridLayoutManager);
			var dividerItemDecoration = new DividerItemDecoration(Context, LinearLayoutManager.Horizontal);
			var dividerDrawable = ContextCompat.GetDrawable(Context, Resource.Drawable.abc_list_divider_material);
			dividerItemDecoration.SetDrawable(dividerDrawable);
			recyclerView.AddItemDecoration(dividerItemDecoration);
			recyclerView.SetAdapter(adapter);
		}

		private void SetupSalesResources(View view)
		{
			// Taps hand the whole selected section to OnSalesResourceSectionSelected and, unlike
			// the other sections, send no analytics event.
			var adapter = new DiscoverSalesResourcesListAdapter(Activity, null, (section, arg2) =>
			{
				if (weakListenerRefernce.IsAlive)
				{
					(weakListenerRefernce.Target as IAssetListNavigationListener).OnSalesResourceSectionSelected(section);
				}
			}, 0);
			// Starts with five vertical spans; the count is reduced to match the number of
			// sections once data arrives.
			var staggeredGridLayoutManager = new StaggeredGridLayoutManager(5, StaggeredGridLayoutManager.Vertical);
			var recyclerView = view.FindViewById<RecyclerView>(Resource.Id.fragment_discover_sales_resources_grid);
			recyclerView.SetLayoutManager(staggeredGridLayoutManager);
			recyclerView.SetAdapter(adapter);

			var restrictedContent = view.FindViewById<LinearLayout>(Resource.Id.fragment_discover_sales_content);
			WeakReference restrictedContent_weak = new WeakReference(restrictedContent);
			var sectionName = view.FindViewById<TextView>(Resource.Id.fragment_discover_sales_resources_text);
			WeakReference sectionName_weak = new WeakReference(sectionName);
			disposibleBag.Add(ViewModel.SalesResourceSectionObservable()
				.ObserveOn(SynchronizationContext.Current)
				.Where(list => list != null && list.Any())
				.Subscribe(list => {
					// The liveness check is made only on the section title, yet the same block
					// also updates the layout manager and the adapter.
					if (sectionName_weak.IsAlive)
                    {
						(sectionName_weak.Target as TextView).Text = ViewModel.QuickLinkSectionName;
						(recyclerView.GetLayoutManager() as StaggeredGridLayoutManager).SpanCount = list.Count() > 5 ? 5 : list.Count();
						adapter.SetItems(list);
					}
				})
			);

			// Hides the sales container when the view model reports no sections, independently of
			// the list stream above.
			disposibleBag.Add(ViewModel.IsSalesResourceSectionItemEmptyObservable()
				.ObserveOn(SynchronizationContext.Current)
					.Subscribe(isEmpty =>
                    {
                        if (restrictedContent_weak.IsAlive)
							(restrictedContent_weak.Target as LinearLayout).Visibility = isEmpty ? ViewStates.Gone : ViewStates.Visible;
					})
			);
		}

		private void SetupWPSATASection(View view)
		{
			var adapter = new FeatureListAdapter((item, arg2) =>
			{
				if (weakListenerRefernce.IsAlive)
				{
					(weakListenerRefernce.Target as IAssetListNavigationListener).OnDisplayFeatureSelected(item);
					Shared?.SendEvent(AnalyticsKey, Common.Constants.Strings.AnalyticsActionViewed, Common.Constants.Strings.LabelForFeature(item, "Section:SADiscoverSectionProcedures"));
				}
			}, Resource.Layout.list_item_wpsata_feature_view);
			// The list is copied with ToList before being handed to the adapter.
			disposibleBag.Add(ViewModel.WPSATAItemsObservable()
				.ObserveOn(SynchronizationContext.Current)
				.Where(list => list != null && list.Any())
				.Subscribe(list => { adapter?.SetItems(list.ToList(), false); }));

			var restrictedContent = view.FindViewById<LinearLayout>(Resource.Id.fragment_discover_section_wpsata_content);
			WeakReference restrictedContent_weak = new WeakReference(restrictedContent);
			disposibleBag.Add(ViewModel.IsWPSATAItemsEmptyObservable()
				.ObserveOn(SynchronizationContext.Current)
					.Subscribe(isEmpty => {
						if (restrictedContent_weak.IsAlive) 
							(restrictedContent_weak.Target as LinearLayout).Visibility = isEmpty ? ViewStates.Gone : ViewStates.Visible; 
					})
			);

			// The column count comes from an integer resource, so it can vary by device
			// configuration; this assignment overwrites the manager stored by
			// SetupWhatsNewListSection.
			staggeredLayoutManager = new StaggeredGridLayoutManager(Resources.GetInteger(Resource.Integer.wpsata_column_count), StaggeredGridLayoutManager.Vertical);

			var recyclerView = view.FindViewById<RecyclerView>(Resource.Id.fragment_discover_section_wpsata_recycle_view);
			recyclerView.HasFixedSize = true;
			recyclerView.SetLayoutManager(staggeredLayoutManager);
			var dividerItemDecoration = new DividerItemDecoration(Context, LinearLayoutManager.Horizontal);
			var dividerDrawable = ContextCompat.GetDrawable(Context, Resource.Drawable.abc_list_divider_material);
			dividerItemDecoration.SetDrawable(dividerDrawable);
			recyclerView.AddItemDecoration(dividerItemDecoration);
			recyclerView.SetAdapter(adapter);
		}
	}
}
