/*
 * Shows the metadata of one asset inside AssetDetailActivity, driven by that activity's view model
 * rather than by fragment arguments. OnCreateView finds and labels the views. OnActivityCreated
 * then borrows the activity's ViewModel and, for each non-null asset it emits, builds the
 * related-items strip and fills the metadata rows through BindData. The host context must
 * implement IOnAssetSelectedListener; it is held only weakly and is used to forward related-item
 * taps and popup visibility. Click handlers for the read-more and SOS texts are attached in
 * OnResume and removed in OnPause, so they are never attached twice.
 */
using System;
using System.Linq;
using System.Reactive.Linq;
using System.Threading;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Support.V7.Widget;
using Android.Text;
using Android.Views;
using Android.Widget;
using Lorlatro.Common.Helpers;
using Lorlatro.Common.Models;
using GalaSoft.MvvmLight.Helpers;
using Newtonsoft.Json;
using SurgeonApp.Common.Constants;
using SurgeonApp.Common.Managers;
using SurgeonApp.Common.ViewModels;
using SurgeonApp.Droid.Activities;
using SurgeonApp.Droid.Adapters;
using SurgeonApp.Droid.Helpers;
using SurgeonApp.Droid.Interfaces;
using _Android = Android;
using _System = System;

namespace SurgeonApp.Droid.Fragments
{
	public class AssetDetailMetaDataFragment : BaseFragment
    {
        /// <summary>
        /// Weak hold on the host context, set in OnAttach. It forwards related-item selections and,
        /// when cast to IOnShowBlockingPopupListener, the visibility of the read-more popup.
        /// </summary>
        WeakReference weakListenerRefernce;
        DiscoverSectionsListAdapter adapter;
        RecyclerView recyclerView;
        TextView captionTextView;
		TextView readMoreTextView;
		TextView madePossibleByTextView;
		TextView sosTextView;
        ImageView launchImageView;

        public AssetDetailViewModel ViewModel
        {
            get;
            private set;
        }

        LinearLayout durationLayout { get; set; }
        LinearLayout fileSizeLayout { get; set; }
        LinearLayout presenterLayout { get; set; }
        LinearLayout revisionDateLayout { get; set; }
        TextView dateTextView { get; set; }
        TextView durationTextView { get; set; }
        TextView fileSizeTextView { get; set; }
        TextView presenterTextView { get; set; }
        TextView titleTextView { get; set; }
        TextView relatedItemsTitleTextView { get; set; }

        public override string TAG => "AssetDetailFragment";

        public override string AnalyticsKey { get => Strings.AnalyticsScreenResourceDetail; set { } }

        public override string NavigationTitle { get => ""; }

        /// <summary>
        /// Creates the fragment with an empty argument bundle, because all content comes from the
        /// activity's ViewModel.
        /// </summary>
        public static AssetDetailMetaDataFragment NewInstance()
        {
            var detailsFragment = new AssetDetailMetaDataFragment();

            var args = new Bundle();
            detailsFragment.Arguments = args;

            return detailsFragment;
        }

        /// <summary>
        /// The finalizer detaches the view model's event handlers when the fragment is collected.
        /// ViewModel is still null if OnActivityCreated never ran, hence the null-conditional call.
        /// </summary>
        ~AssetDetailMetaDataFragment()
        {
            ViewModel?.RemoveEventHandlers();
        }
        public override void OnAttach(Context context)
        {
            base.OnAttach(context);

            // Throws at attach time when the host can't receive asset selections, so the later
            // casts of the weak target to IOnAssetSelectedListener reach a real listener.
            if (context is IOnAssetSelectedListener)
            {
                weakListenerRefernce = new WeakReference(context);
            }
            else
            {
                throw new NotSupportedException($"{context.ToString()} must implement IOnAssetSelectedListener");
            }
        }

        public override void OnActivityCreated(Bundle savedInstanceState)
        {
            base.OnActivityCreated(savedInstanceState);

            // Assumes the host activity is AssetDetailActivity; any other activity makes this cast
            // throw InvalidCastException.
            ViewModel = ((AssetDetailActivity)Activity).ViewModel;

            // Observing on the current synchronization context, which is the UI thread during this
            // callback, lets the subscriber touch views. Each non-null asset runs SetupRecyleView
            // again, which creates a fresh adapter and adds two more subscriptions to
            // disposibleBag.
            this.disposibleBag.Add(ViewModel.AssetObservable().ObserveOn(SynchronizationContext.Current).Subscribe(asset =>
            {
                if (asset != null)
                {
                    this.SetupRecyleView();
                    this.BindData();
                }
            }));

            this.ResetToken();
        }

        public override void OnPause()
        {
            base.OnPause();
            // Pairs with OnResume, so a pause/resume cycle leaves exactly one handler on each
            // click event.
            this.readMoreTextView.Click -= ReadMoreTextView_Click;
			this.sosTextView.Click -= SosTextView_Click;
		}

        public override void OnResume()
        {
            base.OnResume();
            // The views exist by now because OnCreateView runs before OnResume.
            this.readMoreTextView.Click += ReadMoreTextView_Click;
			this.sosTextView.Click += SosTextView_Click;
		}

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            var view = inflater.Inflate(Resource.Layout.fragment_asset_detail_metadata, container, false);


            var durationLabel = view.Context.GetString(Resource.String.surgeonapp_asset_durationLabel);
            var dateLabel = view.Context.GetString(Resource.String.surgeonapp_asset_dateLabel);
            var fileSizeLabel = view.Context.GetString(Resource.String.surgeonapp_asset_fileSizeLabel);
            var presenterLabel = view.Context.GetString(Resource.String.surgeonapp_asset_presenterLabel);
            var readMore = view.Context.GetString(Resource.String.surgeonapp_asset_readMore);
            var madePossibleByLabel = view.Context.GetString(Resource.String.surgeonapp_asset_madePossibleBy);
            var sosLabel = view.Context.GetString(Resource.String.surgeonapp_asset_sos);

            view.FindViewById<TextView>(Resource.Id.durationLabel).Text = durationLabel;
            view.FindViewById<TextView>(Resource.Id.dateLabel).Text = dateLabel;
            view.FindViewById<TextView>(Resource.Id.presenterLabel).Text = presenterLabel;
            view.FindViewById<TextView>(Resource.Id.fileSizeLabel).Text = fileSizeLabel;
            
            this.recyclerView = view.FindViewById<RecyclerView>(Resource.Id.related_items_recycler);

            this.durationLayout = view.FindViewById<LinearLayout>(Resource.Id.durationLayout);
            this.fileSizeLayout = view.FindViewById<LinearLayout>(Resource.Id.fileSizeLayout);
            this.presenterLayout = view.FindViewById<LinearLayout>(Resource.Id.presenterLayout);
            this.revisionDateLayout = view.FindViewById<LinearLayout>(Resource.Id.revisionDateLayout);


            relatedItemsTitleTextView = view.FindViewById<TextView>(Resource.Id.relatedItemsTitleTextView);
            this.durationTextView = view.FindViewById<TextView>(Resource.Id.durationTextView);
            this.dateTextView = view.FindViewById<TextView>(Resource.Id.dateTextView);
            this.fileSizeTextView = view.FindViewById<TextView>(Resource.Id.fileSizeTextView);
            this.presenterTextView = view.FindViewById<TextView>(Resource.Id.presenterTextView);
            this.readMoreTextView = view.FindViewById<TextView>(Resource.Id.readMoreButton);
            this.readMoreTextView.Text = readMore;
            this.titleTextView = view.FindViewById<TextView>(Resource.Id.titleTextView);
            this.captionTextView = view.FindViewById<TextView>(Resource.Id.captionTextView);
			this.madePossibleByTextView = view.FindViewById<TextView>(Resource.Id.madePossibleByTextView);
			this.sosTextView = view.FindViewById<TextView>(Resource.Id.sosTextView);

            // Runs on every layout pass of the caption. Read more becomes visible when the caption
            // has at least four lines and the line at index 3 (the fourth line) has ellipsized
            // characters, which means the text was cut. Nothing here hides it again.
            this.captionTextView.ViewTreeObserver.GlobalLayout += (object sender, EventArgs args) =>
            {
                // Layout is null until the text view has been laid out, so the check waits for a
                // later pass.
                if (captionTextView.Layout == null)
                {
                    return;
                }

                if (captionTextView.Layout.LineCount >= 4 && captionTextView.Layout.GetEllipsisCount(3) > 0)
                {
                    readMoreTextView.Visibility = ViewStates.Visible;
                }
            };

            return view;
        }

        public override void OnDestroy()
        {
            base.OnDestroy();
        }

		void SosTextView_Click(object sender, EventArgs e)
		{
			// SOS is gated behind a disclaimer. The command runs and the analytics event is sent
			// only when the user confirms with OK; cancel does nothing.
			var sosDisclaimerDialog = new OKCancelDialogFragment();
			sosDisclaimerDialog.SetMessage(this.Resources.GetText(Resource.String.surgeonapp_asset_sosDisclaimer));

			sosDisclaimerDialog.SelectedOK += (sender2, e2) =>
			{
				ViewModel.GoToSOSCommand.Execute(null);
				LogManager.Shared?.SendEvent(SurgeonApp.Common.Constants.Strings.AnalyticsCategoryResourcesDetail, Strings.AnalyticsActionSOSOutcomeClicked);
			};
			sosDisclaimerDialog.Show(this.Activity.SupportFragmentManager.BeginTransaction(), "com.lorlatro.surgeonapp.EDIT_ACCOUNT");
		}

        void ReadMoreTextView_Click(object sender, EventArgs e)
        {
            // Shows the asset's full Content in a dialog titled with the abstract string.
            var descriptionDialog = OKHtmlContentDialogFragment.NewInstance(GetString(Resource.String.surgeonapp_resource_abstract), this.ViewModel.Asset.Content);

            // The host is told a blocking popup is visible before the dialog appears, and told it
            // is gone only when OK is pressed.
            if (this.weakListenerRefernce != null)
            {
                (this.weakListenerRefernce.Target as IOnShowBlockingPopupListener).OnPopupVisibilityChanged(true);
            }

            if (this.weakListenerRefernce != null)
            {

                descriptionDialog.SelectedOK += (sender2, e2) =>
                {
                    (this.weakListenerRefernce.Target as IOnShowBlockingPopupListener).OnPopupVisibilityChanged(false);
                };
            }

            descriptionDialog.Show(this.Activity.SupportFragmentManager.BeginTransaction(), "READ_MORE");
        }

        private void BindData()
        {
            // Each row is hidden first and shown only when its value exists, so rebinding for a
            // later asset clears rows that an earlier asset filled.
            this.durationLayout.Visibility = ViewStates.Gone;
            // Duration shows only for audio/video assets with a positive Duration. A
            // non-audio/video asset, or a Duration of 0, keeps the row hidden.
            if (this.ViewModel.Asset.Duration > 0 && this.ViewModel.Asset.AudioVideoType)
            {
                this.durationLayout.Visibility = ViewStates.Visible;
                this.durationTextView.Text = this.ViewModel.Asset.DurationString;
            }

            this.revisionDateLayout.Visibility = ViewStates.Gone;
            // The row's visibility depends on RevisionDateString, but Feature views display
            // FeaturedDateString instead and fall back to "NA" when that is null.
            if (!string.IsNullOrEmpty(this.ViewModel.Asset.RevisionDateString))
            {
                this.revisionDateLayout.Visibility = ViewStates.Visible;
                this.dateTextView.Text = this.ViewModel.ViewType == ViewType.Feature ? this.ViewModel.Asset.FeaturedDateString ?? "NA" : this.ViewModel.Asset.RevisionDateString ?? "NA";
            }

            this.fileSizeLayout.Visibility = ViewStates.Gone;
            if (!string.IsNullOrEmpty(this.ViewModel.Asset.FileSizeString))
            {
                this.fileSizeLayout.Visibility = ViewStates.Visible;
                this.fileSizeTextView.Text = this.ViewModel.Asset.FileSizeString ?? "NA";
            }

            this.presenterLayout.Visibility = ViewStates.Gone;
            if (!string.IsNullOrWhiteSpace(this.ViewModel.Asset.PresenterString))
            {
                this.presenterLayout.Visibility = ViewStates.Visible;
                this.presenterTextView.Text = this.ViewModel.Asset.PresenterString;
            }

            // FixedTitle takes priority over Title. When both are empty, the title view keeps
            // whatever text it already had.
            if (!string.IsNullOrEmpty(this.ViewModel.Asset.FixedTitle))
            {
                this.titleTextView.TextFormatted = this.ViewModel.Asset.FixedTitle.GetFormattedTextFromMarkdown();
            }
            else if (!string.IsNullOrEmpty(this.ViewModel.Asset.Title))
            {
                this.titleTextView.TextFormatted = this.ViewModel.Asset.Title.GetFormattedTextFromMarkdown();
            }
         
            // The SOS views are only ever made visible here, never hidden.
            if (ViewModel.IsSosItem)
            {
                madePossibleByTextView.Visibility = ViewStates.Visible;
                sosTextView.Visibility = ViewStates.Visible;
            }

            // With no Content, the caption receives null.
            this.captionTextView.TextFormatted = this.ViewModel.Asset.Content?.GetFormattedTextFromMarkdown();
        }

        private void SetupRecyleView()
        {
            // One span in horizontal orientation gives a single scrolling row of related items.
            var staggeredLayoutManager = new StaggeredGridLayoutManager(1, StaggeredGridLayoutManager.Horizontal);
            this.recyclerView.HasFixedSize = true;
            this.recyclerView.SetLayoutManager(staggeredLayoutManager);

            // Tapping a related item asks the host to open it as a Related view and logs the
            // selection under the analytics category of the current view type.
            this.adapter = new DiscoverSectionsListAdapter(this.Activity, null, (item, arg2) =>
            {
                if (this.weakListenerRefernce != null)
                {
                    (this.weakListenerRefernce.Target as IOnAssetSelectedListener).OnDisplayAssetDetailSelected(item, ViewType.Related);
                    LogManager.Shared?.SendEvent(Strings.AnalyticsCategoryFromViewType(this.ViewModel.ViewType), "Related_Resource_Selected", Strings.LabelForAssetDetails(item, string.Empty));
                }
            });

            this.recyclerView.SetAdapter(this.adapter);

            // The visibility subscription below reaches the title view through this weak
            // reference, so the subscription holds no strong reference to the view.
            var viewAllTextView_weak = new WeakReference(this.relatedItemsTitleTextView);

            this.relatedItemsTitleTextView.Text = this.Context.GetString(Resource.String.surgeonapp_asset_relatedItems);
            // The title starts hidden and is shown only once IsListEmptyObservable reports a
            // non-empty list.
            this.relatedItemsTitleTextView.Visibility = ViewStates.Gone;
            // Null or empty lists are filtered out, so the adapter keeps its previous items.
            // Emptiness is reflected only through the title visibility below.
            this.disposibleBag.Add(ViewModel.ItemsObservable().ObserveOn(SynchronizationContext.Current).
                                              Where(list => list != null && list.Any()).
                                              Subscribe(list =>
                                              {
                                                  this.adapter.SetItems(list);
                                              }));

            this.disposibleBag.Add(ViewModel.IsListEmptyObservable().ObserveOn(SynchronizationContext.Current).
                                              Subscribe(isListEmpty =>
                                              {
                                                  (viewAllTextView_weak.Target as TextView).Visibility = isListEmpty ? ViewStates.Gone : ViewStates.Visible;
                                              }));
        }

    }
}
