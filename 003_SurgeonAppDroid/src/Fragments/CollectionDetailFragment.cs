/*
 * Shows one collection's title, content, revision date and thumbnail from a
 * CollectionDetailViewModel supplied through SetViewModel. OnCreate subscribes to the view model's
 * collection stream, so the view model must be set before then. Each non-null emission redraws the
 * fields on the captured UI context and starts a thumbnail load tied to a cancellation token. A
 * layout listener shows a "read more" link when the content is cut off at its fourth line, and
 * tapping the link opens a dialog with the full content. The tap handler is connected only between
 * OnResume and OnPause.
 */
using Android.OS;
using Android.Support.Design.Widget;
using Android.Views;
using Android.Widget;
using Lorlatro.Common.Interfaces;
using Lorlatro.Common.Models;
using SurgeonApp.Common;
using SurgeonApp.Common.Constants;
using SurgeonApp.Common.Helpers;
using SurgeonApp.Common.ViewModels;
using SurgeonApp.Droid.Helpers;
using System;
using System.Reactive.Linq;
using System.Threading;
using Lorlatro.Common.Helpers;
using SurgeonApp.Droid.Interfaces;

namespace SurgeonApp.Droid.Fragments
{
    public class CollectionDetailFragment : BaseFragment
    {
        /// <summary>
        /// The ICollectionDetail host is kept weakly, so the fragment does not hold the activity
        /// alive.
        /// </summary>
        protected WeakReference weakListenerReference;

        private const string EXTRA_COLLECTION = "collection";

        public CollectionDetailViewModel ViewModel { get; protected set; }

        public void SetViewModel(CollectionDetailViewModel viewmodel)
        {
            ViewModel = viewmodel;
        }

        #region UI Fields

        ImageView imageView;
        TextView contentTextView;
        TextView readMoreTextView;
        TextView revisionDateTextView;
        TextView titleTextView;

        /// <summary>
        /// Renewed in each OnCreate. Its token is passed to every thumbnail load, so a new creation
        /// cancels a load that is still running.
        /// </summary>
        CancellationTokenSource imageViewTokenSource;

        #endregion UI Fields

        #region BaseFragment

        public override string TAG => "CollectionDetailFragment";

        public override string AnalyticsKey
        {
            get => Strings.AnalyticsScreenCollection;
            set {}
        }

        public override string NavigationTitle => "";

        /// <summary>
        /// The position goes into the arguments bundle under EXTRA_ASSET_POSITION. Android keeps
        /// that bundle when it recreates the fragment.
        /// </summary>
        public static CollectionDetailFragment NewInstance(int position)
        {
            var fragment = new CollectionDetailFragment();
            var args = new Bundle();
            args.PutInt(Constant.EXTRA_ASSET_POSITION, position);
            fragment.Arguments = args;
            return fragment;
        }

        public override void OnAttach(Android.Content.Context context)
        {
            base.OnAttach(context);

            // A host without ICollectionDetail makes attach throw NotSupportedException.
            if (context is ICollectionDetail)
            {
                weakListenerReference = new WeakReference((ICollectionDetail)context);
            }
            else
            {
                throw new NotSupportedException($"{context.ToString()} must implement IOnCollectionSelectedListener");
            }
        }

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            HasOptionsMenu = false;

            // Cancel the async task
            if (imageViewTokenSource != null)
            {
                // Cancelling first stops a previous image load from writing into this fragment.
                // The fresh source is created before InitViewModel, so refreshUI always gets a
                // token that has not been cancelled.
                imageViewTokenSource.Cancel();
            }

            imageViewTokenSource = new CancellationTokenSource();
            InitViewModel();
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            var view = inflater.Inflate(Resource.Layout.fragment_collection_detail, container, false);

            // Fetch content
            contentTextView = view.FindViewById<TextView>(Resource.Id.textView_content);
            imageView = view.FindViewById<ImageView>(Resource.Id.imageView_thumbnail);
            readMoreTextView = view.FindViewById<TextView>(Resource.Id.textView_readMore);
            revisionDateTextView = view.FindViewById<TextView>(Resource.Id.textView_revisionDate);
            titleTextView = view.FindViewById<TextView>(Resource.Id.textView_title);

            return view;
        }

        public override void OnViewCreated(View view, Bundle savedInstanceState)
        {
            base.OnViewCreated(view, savedInstanceState);

            SetupView();
        }

        public override void OnResume()
        {
            base.OnResume();

            // The handler is added on resume and removed on pause, so exactly one handler is
            // attached while the fragment is visible. The dialog cannot be opened while the
            // fragment is paused.
            readMoreTextView.Click += ReadMoreTextView_Click;
        }

        public override void OnPause()
        {
            base.OnPause();

            readMoreTextView.Click -= ReadMoreTextView_Click;
        }

        public override void OnDestroy()
        {
            base.OnDestroy();
        }

        public override void OnSaveInstanceState(Bundle outState)
        {
            base.OnSaveInstanceState(outState);
            outState.PutString(EXTRA_COLLECTION, Arguments.GetString(EXTRA_COLLECTION));
        }

        public override void OnConfigurationChanged(Android.Content.Res.Configuration newConfig)
        {
            base.OnConfigurationChanged(newConfig);

            SetupView();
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
                ViewModel.ShareCommand?.Execute(null);
                return true;
            }

            return base.OnOptionsItemSelected(item);
        }

        #endregion  BaseFragment

        #region Private

        private void InitViewModel()
        {
            // OnCreate runs on the UI thread, so SynchronizationContext.Current captures that
            // thread and refreshUI can touch views. Null lists are dropped. The emitted list is
            // only a trigger, because refreshUI reads ViewModel.Collection itself. The
            // subscription goes into disposibleBag together with the fragment's other
            // subscriptions.
            disposibleBag.Add(ViewModel.CollectionObservable().ObserveOn(SynchronizationContext.Current).Where(list => list != null).Subscribe(list =>
            {
                refreshUI();
            }));
        }

        private void SetupView()
        {
            // GlobalLayout fires after every layout pass. Before the text has been measured,
            // Layout is null, and the check is skipped until a later pass.
            contentTextView.ViewTreeObserver.GlobalLayout += (sender, args) =>
            {
                if (contentTextView.Layout == null)
                {
                    return;
                }

                if (contentTextView.Layout.LineCount >= 4 && contentTextView.Layout.GetEllipsisCount(3) > 0)
                {
                    readMoreTextView.Visibility = ViewStates.Visible;
                }
            };
        }

        private void refreshUI()
        {
            // Strings
            var revisonDateLocalized = GetString(Resource.String.REVISION_DATE);

            // This reads the view model's current collection, not the list that triggered the
            // refresh.
            Collection collection = ViewModel.Collection;

            contentTextView.TextFormatted = collection.Content.GetFormattedTextFromMarkdown();
            // The result reads like "<localized REVISION_DATE>: <DisplayDate>".
            revisionDateTextView.Text = $"{revisonDateLocalized}: {collection.DisplayDate}";
            titleTextView.TextFormatted = collection.Title.GetFormattedTextFromMarkdown();

            // An empty or whitespace URL skips the load, and imageView keeps whatever it was
            // already showing.
            if (!string.IsNullOrWhiteSpace(collection.ThumbnailUrl))
            {
                // The token comes from imageViewTokenSource, so the next OnCreate can cancel this
                // load.
                Images.SetImage(imageView, EXTRA_COLLECTION, collection.ThumbnailUrl, imageViewTokenSource.Token);
            }
        }

        private void ReadMoreTextView_Click(object sender, EventArgs e)
        {
            // The dialog gets the raw Content string, not the formatted text shown in
            // contentTextView. Its title is the localized collections search type. It is shown in
            // a new transaction tagged with the class name.
            var dialog = OKHtmlContentDialogFragment.NewInstance(GetString(Resource.String.search_type_collections), ViewModel.Collection.Content);
            dialog.Show(FragmentManager.BeginTransaction(), nameof(CollectionDetailFragment));
        }

        #endregion Private
    }
}
