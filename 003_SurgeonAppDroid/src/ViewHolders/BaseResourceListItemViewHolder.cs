/*
 * A generic RecyclerView row holder that binds one IDisplayable item to a list row, shows its
 * download state, and turns taps into actions. The constructor looks up the row's views once and
 * registers the holder as click listener for both the whole row and the menu button container.
 * PrepareForReuse returns every view to a neutral state before a new item is shown, and
 * UpdateUIDownloadStatus asks the shared DownloadManager for the item's status and sets text,
 * colour and visibility to match. Tapping the menu container opens a popup whose entries run the
 * subclass's async share, download, delete or clear actions; while a download is shown, the same
 * tap cancels it instead. Subclasses supply the menu contents, metadata and actions through the
 * abstract members.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Android.Content;
using Android.Runtime;
using Android.Support.V4.Content;
using Android.Views;
using Android.Widget;
using SurgeonApp.Droid.Helpers;
using Android.Support.V7.Widget;
using Android.Support.V7.App;
using Lorlatro.Common.Helpers;
using Lorlatro.Common.Interfaces;
using SurgeonApp.Common.Constants;
using SurgeonApp.Common.Managers;
using Java.Lang;
using CommonServiceLocator;

namespace SurgeonApp.Droid.ViewHolders
{
    public abstract partial class BaseResourceListItemViewHolder<T> : Android.Support.V7.Widget.RecyclerView.ViewHolder, Android.Views.View.IOnClickListener where T : IDisplayable
    {
        /// <summary>
        /// Callback to the owning list, called with the bound item and ActionType.Clicked, Share,
        /// Download or Deleted; every call site uses ?. so it may be null.
        /// </summary>
        protected readonly Action<T, ActionType> ItemClicked;
        // the resource/file this holder displays
        protected T Item;
        /// <summary>
        /// Chooses the analytics category for menu events and makes a Downloaded status stay hidden
        /// when it equals ViewType.Cart.
        /// </summary>
        protected ViewType ViewType;
        protected ImageView ImageView { get; set; }
        protected ImageButton MenuButton { get; set; }
        protected TextView DateTextView { get; set; }
        protected TextView DownloadStatusTextView { get; set; }
        protected TextView DurationTextView { get; set; }
        protected TextView FileSizeTextView { get; set; }
        protected TextView PresenterTextView { get; set; }
        protected TextView ResourceTypeTextView { get; set; }
        protected TextView TitleTextView { get; set; }
        protected FrameLayout MenuButtonContainer { get; set; }
        protected bool mSupportsFilter;
        protected bool mSupportsSearch;
        protected bool mSupportsDownload;
        protected bool mSupportsFavorites;
        protected bool mSupportsShare;
        /// <summary>
        /// Cancelled and replaced with a fresh source on every PrepareForReuse, so a token handed
        /// out for a previous item is cancelled once the row is rebound.
        /// </summary>
        protected CancellationTokenSource ImageViewTokenSource;

        private ProgressBar downloadProgressBar;
        private FrameLayout downloadProgressContainer;
        private Progress<DownloadProgress> _progressReporter;
        /// <summary>
        /// Lazily creates a Progress on first read after a reset; PrepareForReuse unsubscribes and
        /// nulls the backing field, so the next read yields a new instance with no handlers.
        /// </summary>
        protected Progress<DownloadProgress> ProgressReporter
        {
            get
            {
                if (_progressReporter == null)
                {
                    _progressReporter = new Progress<DownloadProgress>();
                }


                return _progressReporter;
            }
            set {
                _progressReporter = value;
            }
        }

        protected abstract void DisplayMenuButton();

        /// <summary>
        /// Java empty string used to clear TextFormatted, which Text = "" alone may not reset for
        /// styled text.
        /// </summary>
        protected Java.Lang.ICharSequence empty = new Java.Lang.String("");

        /// <summary>
        /// Localised prefixes such as "File size: ", filled in the constructor from string
        /// resources; DateLabel is never filled here and stays empty.
        /// </summary>
        protected string DateLabel = "";
        protected string FileSizeLabel = "";
        protected string PresenterLabel = "";
        protected string ResourceTypeLabel = "";

        protected abstract void LoadMetaData();
        /// <summary>
        /// Must add items using the ids handled in ShowMenuInternal (share, download, delete, clear
        /// status); any other id is ignored by the click handler.
        /// </summary>
        protected abstract void CreateMenu(Android.Support.V7.Widget.PopupMenu menu);

        protected abstract Task DownloadResource();
        protected abstract Task ShareResource();

        protected abstract Task DeleteResource();
        protected abstract Task ClearStatus();

        /// <summary>
        /// FindViewById returns null for views absent from a given row layout; most fields are
        /// therefore null-checked later, though TitleTextView is used without a check.
        /// </summary>
        public BaseResourceListItemViewHolder(View itemView, Action<T, ActionType> itemClicked, ViewType viewType)
            : base(itemView)
        {
            ViewType = viewType;

            FileSizeLabel = itemView.Context.GetString(Resource.String.Common_FileSize) + ": ";
            PresenterLabel = itemView.Context.GetString(Resource.String.Common_Presenter) + ": ";
            ResourceTypeLabel = itemView.Context.GetString(Resource.String.ResourcePicker_ResourceType) + ": ";

            DateTextView = itemView.FindViewById<TextView>(Resource.Id.SurgeryListItemViewDateTextView);
            DownloadStatusTextView = itemView.FindViewById<TextView>(Resource.Id.DownloadStatusTextView);
            DurationTextView = itemView.FindViewById<TextView>(Resource.Id.SurgeryListItemViewDurationTextView);
            FileSizeTextView = itemView.FindViewById<TextView>(Resource.Id.SurgeryListItemViewSizeTextView);
            PresenterTextView = itemView.FindViewById<TextView>(Resource.Id.SurgeryListItemViewPresenterTextView);
            ResourceTypeTextView = itemView.FindViewById<TextView>(Resource.Id.SurgeryListItemViewResourceTypeTextView);
            TitleTextView = itemView.FindViewById<TextView>(Resource.Id.SurgeryListItemViewTitleTextView);
            ImageView = itemView.FindViewById<ImageView>(Resource.Id.SurgeryListItemViewThumbnailImageView);
            MenuButton = itemView.FindViewById<ImageButton>(Resource.Id.SurgeryListItemViewActionButton);
            downloadProgressBar = itemView.FindViewById<ProgressBar>(Resource.Id.download_progress_bar);
            downloadProgressContainer = itemView.FindViewById<FrameLayout>(Resource.Id.DownloadProgressContainer);

            // The holder handles clicks for the row and, below, for the menu container; OnClick
            // tells them apart by comparing the view against MenuButtonContainer.
            itemView.SetOnClickListener(this);

            ItemClicked = itemClicked;
            MenuButtonContainer = itemView.FindViewById<FrameLayout>(Resource.Id.SurgeryListItemViewActionButtonContainer);
            MenuButtonContainer?.SetOnClickListener(this);
        }
        /// <summary>
        /// Hook for subclasses, called at the end of PrepareForReuse after all base views are
        /// reset.
        /// </summary>
        protected virtual void LocalPrepareForReuse()
        {

        }
        /// <summary>
        /// Resets optional views to Gone with empty text, hides the progress container, shows the
        /// menu button and zeroes the progress bar. It reads Item.FileType for the default
        /// thumbnail, so Item must already hold the item the row now shows.
        /// </summary>
        private void PrepareForReuse()
        {
            // cancel the image processing task if it's still going
            ImageViewTokenSource?.Cancel();
            ImageViewTokenSource = new CancellationTokenSource();

            // clear out all the UI elements
            TitleTextView.Text = "";
            TitleTextView.TextFormatted = empty;

            if (DateTextView != null)
            {
                DateTextView.Visibility = ViewStates.Gone;
                DateTextView.Text = "";
            }

            if (FileSizeTextView != null)
            {
                FileSizeTextView.Visibility = ViewStates.Gone;
                FileSizeTextView.Text = "";
            }

            if (downloadProgressContainer != null)
            {
                downloadProgressContainer.Visibility = ViewStates.Gone;
            }

            if (MenuButton != null)
            {
                MenuButton.Visibility = ViewStates.Visible;
            }

            if (DurationTextView != null)
            {
                DurationTextView.Visibility = ViewStates.Gone;
                DurationTextView.Text = "";
            }

            if (PresenterTextView != null)
            {
                PresenterTextView.Visibility = ViewStates.Gone;
                PresenterTextView.Text = "";
            }

            if (ResourceTypeTextView != null)
            {
                ResourceTypeTextView.Visibility = ViewStates.Gone;
                ResourceTypeTextView.Text = "";
            }

            if (DownloadStatusTextView != null)
            {
                DownloadStatusTextView.Visibility = ViewStates.Gone;
                DownloadStatusTextView.Text = "";
            }

            if (_progressReporter != null)
            {
                // Detaching the handler stops progress from an earlier item's download from moving
                // this row's bar after reuse.
                _progressReporter.ProgressChanged -= OnProgressChanged;
                _progressReporter = null;
            }


            if (downloadProgressBar != null)
            {
                downloadProgressBar.Progress = 0;
            }

            // set the image last since we have stuff cancels above
            ImageView?.SetImageResource(Constant.DefaultThumbnail(Item.FileType));

            LocalPrepareForReuse();
        }

        /// <summary>
        /// Items that are not IDownloadable keep whatever PrepareForReuse left. The status text is
        /// set on the calling thread, while visibility and colour changes are posted to the UI
        /// thread through IDevice.
        /// </summary>
        private void UpdateUIDownloadStatus()
        {
            if (!(Item is IDownloadable))
                return;

            var downloadable = Item as IDownloadable;
            var status = SurgeonApp.Common.Managers.DownloadManager.Shared.DownloadStatusForAsset(downloadable.Id, downloadable.Hash);

            DownloadStatusTextView.Text = Lorlatro.Common.Helpers.Converter.StringForDownloadStatus(status);
            switch (status)
            {
                // Only the text changes; visibility stays as it was before.
                case DownloadStatus.FileNotFound:
                    break;
                case DownloadStatus.Downloading:
                    ServiceLocator.Current.GetInstance<IDevice>().InvokeOnUiThread(() =>
                    {
                        DownloadStatusTextView.Visibility = ViewStates.Gone;
                        downloadProgressContainer.Visibility = ViewStates.Visible;
                        MenuButton.Visibility = ViewStates.Gone;
                        // Reading ProgressReporter here may create it on the UI thread;
                        // Progress<T> raises ProgressChanged on the SynchronizationContext
                        // captured at construction, so OnProgressChanged can then touch the bar
                        // directly.
                        ProgressReporter.ProgressChanged += OnProgressChanged;
                        SetDownloadProgressListener();
                    });
                    break;
                case DownloadStatus.Downloaded:
                    // In the cart view a finished download shows no status at all; in other views
                    // it shows in the "complete" colour.
                    if (ViewType == ViewType.Cart)
                    {
                        ServiceLocator.Current.GetInstance<IDevice>().InvokeOnUiThread(() =>
                        {
                            DownloadStatusTextView.Visibility = ViewStates.Gone;
                        });
                    }
                    else
                    {
                        ServiceLocator.Current.GetInstance<IDevice>().InvokeOnUiThread(() =>
                        {
                            DownloadStatusTextView.Visibility = ViewStates.Visible;
                            downloadProgressContainer.Visibility = ViewStates.Gone;
                            MenuButton.Visibility = ViewStates.Visible;
                            DownloadStatusTextView.SetTextColor(ContextCompat.GetColorStateList(ItemView.Context, Resource.Color.downloadStatusComplete));
                        });
                    }

                    break;
                case DownloadStatus.Obsolete:
                    ServiceLocator.Current.GetInstance<IDevice>().InvokeOnUiThread(() =>
                    {
                        downloadProgressContainer.Visibility = ViewStates.Gone;
                        MenuButton.Visibility = ViewStates.Visible;
                        DownloadStatusTextView.Visibility = ViewStates.Visible;
                        DownloadStatusTextView.SetTextColor(ContextCompat.GetColorStateList(ItemView.Context, Resource.Color.downloadStatusUpdate));
                    });
                    break;
                case DownloadStatus.Paused:
                    ServiceLocator.Current.GetInstance<IDevice>().InvokeOnUiThread(() =>
                    {
                        downloadProgressContainer.Visibility = ViewStates.Gone;
                        MenuButton.Visibility = ViewStates.Visible;
                        DownloadStatusTextView.Visibility = ViewStates.Visible;
                        DownloadStatusTextView.SetTextColor(ContextCompat.GetColorStateList(ItemView.Context, Resource.Color.downloadStatusFailed));
                    });
                    break;
                case DownloadStatus.Undefined:
                case DownloadStatus.Unknown:
                case DownloadStatus.Queued:
                    ServiceLocator.Current.GetInstance<IDevice>().InvokeOnUiThread(() =>
                    {
                        DownloadStatusTextView.Visibility = ViewStates.Gone;
                        downloadProgressContainer.Visibility = ViewStates.Gone;
                        MenuButton.Visibility = ViewStates.Visible;
                    });
                    break;
            }
        }

        /// <summary>
        /// The popup anchors to MenuButton and is rebuilt through CreateMenu on every open. Each
        /// chosen action logs an analytics event before running its async task.
        /// </summary>
        private void ShowMenuInternal()
        {
            // 2nd argument is the anchor, where the menu will attach itself
            var popupMenu = new Android.Support.V7.Widget.PopupMenu(ItemView.Context, MenuButton);
            CreateMenu(popupMenu);
            popupMenu.MenuItemClick += async (s1, arg1) =>
            {
                switch (arg1.Item.ItemId)
                {
                    case Resource.Id.SurgeryMenuActionShare:
                        LogManager.Shared?.SendEvent(Strings.AnalyticsCategoryFromViewType(ViewType),
                                                     Strings.AnalyticsActionMenuItemSelected,
                                                     Strings.LabelForMenuAction(Strings.AnalyticsActionShare, ""));
                        // ConfigureAwait(false) means the code after the await, including
                        // ItemClicked, may run off the UI thread.
                        await ShareResource().ConfigureAwait(false);
                        ItemClicked?.Invoke(Item, ActionType.Share);
                        break;
                    case Resource.Id.DownloadAction:
                        // With no connection a dialog is shown and nothing is logged or started;
                        // the menu button stays visible.
                        if (!RequiredConnectionIsAvailable())
                        {
                            return;
                        }
                        // Hiding the button before the download starts makes the next tap on the
                        // container cancel the download in OnClick rather than reopen the menu.
                        MenuButton.Visibility = ViewStates.Gone;
                        LogManager.Shared?.SendEvent(Strings.AnalyticsCategoryFromViewType(ViewType),
                                                     Strings.AnalyticsActionMenuItemSelected,
                                                     Strings.LabelForMenuAction(Strings.AnalyticsActionDownload, ""));
                        await DownloadResource().ConfigureAwait(false);
                        ItemClicked?.Invoke(Item, ActionType.Download);
                        break;
                    case Resource.Id.DeleteAction:
                        LogManager.Shared?.SendEvent(Strings.AnalyticsCategoryFromViewType(ViewType),
                                                     Strings.AnalyticsActionMenuItemSelected,
                                                     Strings.LabelForMenuAction(Strings.AnalyticsActionDelete, ""));
                        // The bar is zeroed before deleting, so a later download starts from 0.
                        if (downloadProgressBar != null)
                        {
                            downloadProgressBar.Progress = 0;
                        }
                        await DeleteResource().ConfigureAwait(false);
                        ItemClicked?.Invoke(Item, ActionType.Deleted);
                        break;
                    case Resource.Id.ClearStatusAction:
                        LogManager.Shared?.SendEvent(Strings.AnalyticsCategoryFromViewType(ViewType),
                                                     Strings.AnalyticsActionMenuItemSelected,
                                                     Strings.LabelForMenuAction(Strings.AnalyticsActionClear, ""));
                        // Unlike the other actions, clearing the status does not notify
                        // ItemClicked.
                        await ClearStatus().ConfigureAwait(false);
                        break;
                }
            };

            popupMenu.Show();
        }

        /// <summary>
        /// A tap on the container opens the menu when MenuButton is visible; a hidden button means
        /// a download is shown, so the tap hides the progress, restores the button and cancels. Any
        /// other view counts as a tap on the row.
        /// </summary>
        public void OnClick(View view)
        {
            if (view == MenuButtonContainer)
            {
                if (MenuButton.Visibility == ViewStates.Visible)
                {
                    ShowMenuInternal();
                }
                else
                {
                    downloadProgressContainer.Visibility = ViewStates.Gone;
                    MenuButton.Visibility = ViewStates.Visible;
                    CancelDownload();
                }
                return;
            }
            ItemClicked?.Invoke(Item, ActionType.Clicked);
        }

        /// <summary>
        /// Cancelled or failed reports are ignored, so the bar keeps its last value.
        /// PercentComplete is a fraction: 0.42 becomes 42 on the 0–100 bar.
        /// </summary>
        private void OnProgressChanged(object s, DownloadProgress args)
        {
            if (args.WasCanceled || args.WasError)
            {
                return;
            }
            if (downloadProgressBar != null)
            {
                downloadProgressBar.Progress = (int)(100.0f * args.PercentComplete);
            }
        }

        /// <summary>
        /// Shows an OK dialog when CrossConnectivity reports no connection and returns that state.
        /// The cast requires the row's Context to be an AppCompatActivity, and the dialog is shown
        /// under a fixed fragment tag.
        /// </summary>
        private bool RequiredConnectionIsAvailable()
        {
            var isConnected = Plugin.Connectivity.CrossConnectivity.Current.IsConnected;
            if (!isConnected)
            {
                var resources = ItemView.Resources;
                var fragmentManager = ((AppCompatActivity)ItemView.Context).SupportFragmentManager;
                var alert = new OKDialogFragment();
                alert.SetMessage(resources.GetText(Resource.String.Common_ConnectionRequiredMessage));
                alert.SetTitle(resources.GetText(Resource.String.Common_ConnectionRequiredTitle));
                alert.Show(fragmentManager.BeginTransaction(), "com.lorlatro.surgeonapp.CONNECTION_REQUIRED");
            }
            return isConnected;
        }
    }
}
