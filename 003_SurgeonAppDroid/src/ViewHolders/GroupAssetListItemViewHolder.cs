/*
 * Fills one row of a grouped asset list and reflects that asset's download state, using the shared
 * DownloadManager as the source of truth. Bind reloads the thumbnail and text only when a
 * different asset Id arrives. It refreshes download status on every call. When the status is
 * Downloading, the row subscribes to a lazily created Progress<DownloadProgress> and hands it to
 * the manager, so progress reports move the bar. The menu button container either opens a popup
 * menu of download, delete, clear, share and favorite actions, or cancels a running download while
 * the button is hidden. User actions go back to the owner through the assetItemClicked callback.
 */
using System;
using System.Collections.Generic;
using Android.Support.V4.Content;
using Android.Views;
using Android.Widget;
using SurgeonApp.Common;
using Lorlatro.Common.Helpers;
using Lorlatro.Common.Models;
using SurgeonApp.Common.Interfaces;
using Lorlatro.Common.Interfaces;
using CommonServiceLocator;
using SurgeonApp.Common.Models;
using Android.Content.Res;
using Android.Graphics;
using System.Threading.Tasks;
using SurgeonApp.Common.Managers;
using SurgeonApp.Droid.Services;
using Android.Webkit;
using SurgeonApp.Droid.Helpers;
using Android.Support.V7.App;
using System.Threading;
using SurgeonApp.Common.Constants;
using Android.Content.PM;
using Plugin.Connectivity;
using Android.Support.V7.Widget;
using Android.Media;
using Android.Support.Design.Widget;
using Android.Views.Animations;

namespace SurgeonApp.Droid.ViewHolders
{
	public class GroupAssetListItemViewHolder : RecyclerView.ViewHolder, View.IOnClickListener
	{
		/// <summary>
		/// The labels are static and shared by all holders; each constructor call overwrites them,
		/// and DateLabel depends on the viewType passed to that call.
		/// </summary>
		private static string DateLabel = "";
		private static string FileSizeLabel = "";
		private static string PresenterLabel = "";
		private static string ResourceTypeLabel = "";

		/// <summary>
		/// Callback supplied by the owner; receives the bound asset and which action occurred
		/// (Clicked, Share, Download, Deleted).
		/// </summary>
		private readonly Action<AssetItem, ActionType> assetItemClicked;

		private AssetItem assetItem;
		private ViewType viewType;
		/// <summary>
		/// Cancels the thumbnail load started for the previously bound asset when the row is
		/// rebound or its metadata reloaded.
		/// </summary>
		CancellationTokenSource imageViewTokenSource;
		ImageButton menuButton;
		ProgressBar downloadProgressBar;
		FrameLayout downloadProgressContainer;
		FrameLayout menuButtonContainer;
		private ImageView ImageView { get; set; }
		private TextView DateTextView { get; set; }
		private TextView DownloadStatusTextView { get; set; }
		private TextView DurationTextView { get; set; }
        private TextView presenterTextView { get; set; }
		private TextView FileSizeTextView { get; set; }
		private TextView ResourceTypeTextView { get; set; }
		private TextView TitleTextView { get; set; }
		/// <summary>
		/// Backing field for progressReporter; PrepareForReuse sets it to null so the next read of
		/// the property builds a fresh reporter with no old subscribers.
		/// </summary>
		private Progress<DownloadProgress> _progressReporter;
		private Progress<DownloadProgress> progressReporter
		{
			// Lazily creates the reporter. Progress<T> posts ProgressChanged to the
			// synchronization context captured at construction; here it is first built inside the
			// InvokeOnUiThread callback in updateUIDownloadStatus.
			get
			{
				if (_progressReporter is null)
				{
					_progressReporter = new Progress<DownloadProgress>();
				}
				return _progressReporter;
			}
			set { _progressReporter = value; }
		}
		/// <summary>
		/// One shared empty char sequence, used to clear formatted title text without allocating
		/// per bind.
		/// </summary>
		static Java.Lang.ICharSequence empty = new Java.Lang.String("");

		public GroupAssetListItemViewHolder (View itemView, Action<AssetItem, ActionType> assetItemClicked, ViewType viewType) : base (itemView)
		{
			this.viewType = viewType;
			// Featured live events label the date row with the featured-date string; every other
			// view type uses the revised label, matching the date field chosen in LoadMetaData.
			DateLabel = viewType == ViewType.FeaturedLiveEvent ? itemView.Context.GetString (Resource.String.live_event_featured_date) + ": " : itemView.Context.GetString (Resource.String.revised) + ": ";
			FileSizeLabel = itemView.Context.GetString (Resource.String.FILE_SIZE) + ": ";
			PresenterLabel = itemView.Context.GetString (Resource.String.PRESENTER) + ": ";
			ResourceTypeLabel = itemView.Context.GetString (Resource.String.RESOURCE_TYPE) + ": ";
			DateTextView = itemView.FindViewById<TextView> (Resource.Id.DateTextView);
			DownloadStatusTextView = itemView.FindViewById<TextView> (Resource.Id.DownloadStatusTextView);
			DurationTextView = itemView.FindViewById<TextView> (Resource.Id.DurationTextView);
			FileSizeTextView = itemView.FindViewById<TextView> (Resource.Id.FileSizeTextView);
			presenterTextView = itemView.FindViewById<TextView> (Resource.Id.presenterTextView);
			ResourceTypeTextView = itemView.FindViewById<TextView>(Resource.Id.resource_type);
			TitleTextView = itemView.FindViewById<TextView> (Resource.Id.TitleTextView);
			ImageView = itemView.FindViewById<ImageView> (Resource.Id.imageView);
			menuButton = itemView.FindViewById<ImageButton>(Resource.Id.assetMenu);
			downloadProgressBar = itemView.FindViewById<ProgressBar>(Resource.Id.downloadProgress);
			downloadProgressContainer = itemView.FindViewById<FrameLayout>(Resource.Id.downloadProgressContainer);
			// The whole row and the menu frame both route to OnClick, which tells them apart by
			// comparing the view with menuButtonContainer.
			itemView.SetOnClickListener (this);
			this.assetItemClicked = assetItemClicked;
			menuButtonContainer = itemView.FindViewById<FrameLayout>(Resource.Id.menuButtonFrame);
			menuButtonContainer?.SetOnClickListener(this);
		}

		/// <summary>
		/// On the first bind this.assetItem is null, so the null-conditional Id compares as
		/// different and the full reload runs. Rebinding the same Id skips the reset and only
		/// refreshes download status. For example, the adapter can re-notify a row whose download
		/// finished without reloading its thumbnail.
		/// </summary>
		public void Bind(AssetItem assetItem, int position)
		{
			if (this.assetItem?.Id != assetItem.Id)
			{
				this.assetItem = assetItem;
				// Stores the bind position as a string on the item itself, so the position travels
				// with the asset to anyone holding it.
				this.assetItem.Extra = position.ToString();
				// PrepareForReuse reads assetItem.FileType, so the new item must be assigned
				// before it runs.
				PrepareForReuse();
				ImageView.SetImageResource(Constant.DefaultThumbnail(assetItem.FileType));
				LoadMetaData();
			}
			// Runs on every bind, even for the same asset, because download state can change
			// without the item changing.
			updateUIDownloadStatus();
		}
		private void PrepareForReuse()
		{
			// Stops the previous asset's thumbnail load so a late result can be ignored for this
			// reused row.
			if (imageViewTokenSource != null)
			{
				imageViewTokenSource.Cancel();
			}
			// Both the plain and formatted text are cleared, since LoadMetaData may leave the
			// title untouched when the new asset has no title.
			TitleTextView.Text = "";
			TitleTextView.TextFormatted = empty;
			if (DateTextView != null)
			{
				DateTextView.Text = "";
				DateTextView.Visibility = ViewStates.Gone;
			}
			if (FileSizeTextView != null)
			{
				FileSizeTextView.Text = "";
				FileSizeTextView.Visibility = ViewStates.Gone;
			}
			if (downloadProgressContainer != null)
			{
				downloadProgressContainer.Visibility = ViewStates.Gone;
			}
			if (menuButton != null)
			{
				menuButton.Visibility = ViewStates.Visible;
			}
			if (DurationTextView != null)
			{
				DurationTextView.Text = "";
				DurationTextView.Visibility = ViewStates.Gone;
			}
			if (presenterTextView != null)
			{
				presenterTextView.Text = "";
                presenterTextView.Visibility = ViewStates.Gone;
			}
			if (ResourceTypeTextView != null)
			{
                ResourceTypeTextView.Text = "";
                ResourceTypeTextView.Visibility = ViewStates.Gone;
			}
			if (DownloadStatusTextView != null)
			{
				DownloadStatusTextView.Text = "";
                DownloadStatusTextView.Visibility = ViewStates.Gone;
			}
			// Detaching the handler before dropping the reporter keeps progress from the old
			// asset's download from moving this row's bar after it shows another asset.
			if (_progressReporter != null)
			{
				_progressReporter.ProgressChanged -= onProgressChanged;
				_progressReporter = null;
			}
			if (downloadProgressBar != null)
			{
				downloadProgressBar.Progress = 0;
			}
			ImageView?.SetImageResource(Constant.DefaultThumbnail(assetItem.FileType));
		}
        private void LoadMetaData()
        {
			// Replaces the token source on every metadata load; the thumbnail call below gets the
			// new token.
			if (imageViewTokenSource != null)
			{
				imageViewTokenSource.Cancel();
			}
			imageViewTokenSource = new CancellationTokenSource();
            if (!string.IsNullOrWhiteSpace(assetItem.ThumbnailUrl))
            {
                Images.SetThumbnailImage(ImageView, assetItem, imageViewTokenSource.Token);
            }
            if (!string.IsNullOrEmpty(assetItem.FixedTitle))
            {
				TitleTextView.TextFormatted = assetItem.FixedTitle.GetFormattedTextFromMarkdown();
			}
			else if (!string.IsNullOrEmpty(assetItem.Title))
			{
				TitleTextView.TextFormatted = assetItem.Title.GetFormattedTextFromMarkdown();
			}
            if (DateTextView != null)
            {
                // FeaturedLiveEvent rows show FeaturedDateString and all others
                // RevisionDateString, falling back to "NA" when the chosen value is null.
                DateTextView.Text = DateLabel + ((viewType == ViewType.FeaturedLiveEvent ? assetItem.FeaturedDateString : assetItem.RevisionDateString) ?? "NA");
                DateTextView.Visibility = ViewStates.Visible;
            }
            if ((FileSizeTextView.Text != null))
            {
				FileSizeTextView.Text = FileSizeLabel + (assetItem.FileSizeString ?? "NA");
				FileSizeTextView.Visibility = ViewStates.Visible;
            }
            // Duration is made visible only for audio/video with a positive length; otherwise it
            // stays hidden as PrepareForReuse left it.
            if (assetItem.Duration > 0 && assetItem.AudioVideoType)
            {
				DurationTextView.Visibility = ViewStates.Visible;
				DurationTextView.Text = assetItem.DurationString;
			}
			// Blank presenter and resource-type values keep their rows hidden and empty; this
			// method has no branch that shows them.
			if (string.IsNullOrWhiteSpace(assetItem.PresenterString))
			{
                presenterTextView.Visibility = ViewStates.Gone;
                presenterTextView.Text = string.Empty;
			}
            if (ResourceTypeTextView != null && string.IsNullOrWhiteSpace (assetItem.AssetTypes))
			{
                ResourceTypeTextView.Visibility = ViewStates.Gone;
                ResourceTypeTextView.Text = string.Empty;
			}
        }
        private void updateUIDownloadStatus()
		{
			// The manager is looked up by asset Id plus Hash, so a changed Hash can report a
			// different status for the same Id.
			var downloadManager = ManagerBase<DownloadManager>.Shared;
			var infoStatus = downloadManager.DownloadStatusForAsset(assetItem.Id, assetItem.Hash);
			// Caches the status on the item so other code holding the item sees the state this row
			// displays.
			assetItem.DownloadStatus = infoStatus;
			switch (infoStatus)
			{
				default:
					// Any status not listed below leaves the row's views as they are.
					return;
				case DownloadStatus.Downloading:
					ServiceLocator.Current.GetInstance<IDevice>().InvokeOnUiThread(() =>
					{
						DownloadStatusTextView.Visibility = ViewStates.Gone;
						downloadProgressContainer.Visibility = ViewStates.Visible;
						menuButton.Visibility = ViewStates.Gone;
						// Subscribes this row to the reporter and registers the same reporter with
						// the manager for this asset, which drives onProgressChanged. The reporter
						// comes from the lazy property, so it exists even right after
						// PrepareForReuse.
						progressReporter.ProgressChanged += onProgressChanged;
						downloadManager.SetAssetProgressListener(assetItem.Id, progressReporter);
					});
					break;
				case DownloadStatus.Downloaded:
					// Favorites only hide the status text on completion; other view types show it
					// in the download-available color and restore the menu button.
					if(viewType == ViewType.Favorite)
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
							menuButton.Visibility = ViewStates.Visible;
							DownloadStatusTextView.SetTextColor(Android.Support.V4.Content.ContextCompat.GetColorStateList(ItemView.Context, Resource.Color.download_availible));
						});
					}
					break;
				case DownloadStatus.Paused:
					ServiceLocator.Current.GetInstance<IDevice>().InvokeOnUiThread(() =>
					{
						downloadProgressContainer.Visibility = ViewStates.Gone;
						menuButton.Visibility = ViewStates.Visible;
						DownloadStatusTextView.Visibility = ViewStates.Visible;
						DownloadStatusTextView.SetTextColor(Android.Support.V4.Content.ContextCompat.GetColorStateList(ItemView.Context, Resource.Color.color_text_secondary));
					});
					break;
				case DownloadStatus.Errored:
					ServiceLocator.Current.GetInstance<IDevice>().InvokeOnUiThread(() =>
					{
						downloadProgressContainer.Visibility = ViewStates.Gone;
						menuButton.Visibility = ViewStates.Visible;
						DownloadStatusTextView.Visibility = ViewStates.Visible;
						DownloadStatusTextView.SetTextColor(Android.Support.V4.Content.ContextCompat.GetColorStateList(ItemView.Context, Resource.Color.textAccessSave));
					});
					break;
				// These three statuses share one layout: no status text, no progress, menu button
				// visible.
				case DownloadStatus.Unknown:
				case DownloadStatus.Downloadable:
				case DownloadStatus.Obsolete:
					ServiceLocator.Current.GetInstance<IDevice>().InvokeOnUiThread(() =>
					{
						DownloadStatusTextView.Visibility = ViewStates.Gone;
						downloadProgressContainer.Visibility = ViewStates.Gone;
						menuButton.Visibility = ViewStates.Visible;
					});
					break;
			}
		}

		private void showAssetMenu()
		{
			var popup = new Android.Support.V7.Widget.PopupMenu(ItemView.Context, menuButton);
			popup.MenuInflater.Inflate(Resource.Menu.asset, popup.Menu);
			// Reads status again rather than trusting assetItem.DownloadStatus, so the menu
			// matches the manager at the moment it opens.
			var status = ManagerBase<DownloadManager>.Shared.DownloadStatusForAsset(assetItem.Id, assetItem.Hash);
			// Download and Delete are mutually exclusive on Downloaded; Clear appears only for
			// Paused or Errored. For example, a Paused asset shows Download and Clear but not
			// Delete.
			popup.Menu.FindItem(Resource.Id.assetMenuDownload).SetVisible(status != DownloadStatus.Downloaded);
			popup.Menu.FindItem(Resource.Id.assetMenuDelete).SetVisible(status == DownloadStatus.Downloaded);
			popup.Menu.FindItem(Resource.Id.assetMenuClear).SetVisible(status == DownloadStatus.Paused || status == DownloadStatus.Errored);
			// The handler is async; ConfigureAwait(false) lets code after each await resume off
			// the UI thread, including the Download callback below.
			popup.MenuItemClick += async (s1, arg1) =>
			{
				var id = arg1.Item.ItemId;
				switch (id)
				{
					case Resource.Id.assetMenuShare:
						ManagerBase<LogManager>.Shared?.SendEvent(Strings.AnalyticsCategoryFromViewType(viewType), Strings.AnalyticsActionMenuItemSelected, Strings.LabelForMenuAction(Strings.AnalyticsActionShare));
						ManagerBase<LogManager>.Shared?.SendEvent(Strings.AnalyticsCategoryFromViewType(viewType), Strings.AnalyticsActionShare, Strings.LabelForAssetDetails(assetItem));
						ServiceLocator.Current.GetInstance<IDevice>().Share(assetItem.WebsiteUrl);
						assetItemClicked?.Invoke(assetItem, ActionType.Share);
						break;
					case Resource.Id.assetMenuFavorite:
					// Both favorite entries only log the menu selection here.
					case Resource.Id.assetMenuUnfavorite:
						ManagerBase<LogManager>.Shared?.SendEvent(Strings.AnalyticsCategoryFromViewType(viewType), Strings.AnalyticsActionMenuItemSelected, Strings.LabelForMenuAction(Strings.AnalyticsActionAddToFavorites));
                        break;
					case Resource.Id.assetMenuDownload:
						// When offline, RequiredConnectionIsAvailable shows a dialog and the
						// download is not started.
						if (RequiredConnectionIsAvailable())
						{
							// Hides the menu button at once so a tap on the container before the
							// status refresh goes to the cancel path in OnClick.
							menuButton.Visibility = ViewStates.Gone;
							ManagerBase<LogManager>.Shared?.SendEvent(Strings.AnalyticsCategoryFromViewType(viewType), Strings.AnalyticsActionMenuItemSelected, Strings.LabelForMenuAction(Strings.AnalyticsActionDownload));
							await ManagerBase<DownloadManager>.Shared.DownloadAssetAsync(assetItem, viewType, null, false).ConfigureAwait(false);
							assetItemClicked?.Invoke(assetItem, ActionType.Download);
						}
						break;
					case Resource.Id.assetMenuDelete:
						var cancellationToken = new CancellationTokenSource();
						ManagerBase<LogManager>.Shared?.SendEvent(Strings.AnalyticsCategoryFromViewType(viewType), Strings.AnalyticsActionMenuItemSelected, Strings.LabelForMenuAction(Strings.AnalyticsActionDelete));
						if (downloadProgressBar != null)
						{
							downloadProgressBar.Progress = 0;
						}
						// The owner is told about the deletion before the delete call is awaited.
						assetItemClicked?.Invoke(assetItem, ActionType.Deleted);
						await ManagerBase<DownloadManager>.Shared.DeleteAssetAsync(assetItem, viewType, cancellationToken.Token, null, true).ConfigureAwait(false);
						break;
					case Resource.Id.assetMenuClear:
						ManagerBase<LogManager>.Shared?.SendEvent(Strings.AnalyticsCategoryFromViewType(viewType), Strings.AnalyticsActionMenuItemSelected, Strings.LabelForMenuAction(Strings.AnalyticsActionClear));
						// The manager receives the single asset wrapped in a list.
						await ManagerBase<DownloadManager>.Shared.ClearDownloadStatusForAssets(new List<IDownloadedItem> { assetItem }, viewType).ConfigureAwait(false);
						break;
				}
			};
			popup.DismissEvent += (s2, arg2) =>
			{
				System.Console.WriteLine("menu dismissed");
			};
			popup.Show();
		}

		public void OnClick(View view)
		{
			// While downloading, the menu button is hidden but its frame still receives taps, so a
			// tap there cancels the download and restores the button instead of opening the menu.
			if (view == menuButtonContainer)
			{
				if (menuButton.Visibility == ViewStates.Visible)
				{
					showAssetMenu();
				}
				else
				{
					downloadProgressContainer.Visibility = ViewStates.Gone;
					menuButton.Visibility = ViewStates.Visible;
					ManagerBase<DownloadManager>.Shared.CancelDownload(assetItem.Id, viewType);
				}
			}
			else
			{
				// Any other tap, including one on the row itself, reports a plain Clicked action.
				assetItemClicked?.Invoke(assetItem, ActionType.Clicked);
			}
		}

		private void onProgressChanged(object s, DownloadProgress args)
		{
			// Cancelled or failed reports leave the bar at its last value.
			if (args.WasCanceled || args.WasError)
			{
				return;
			}
			if (downloadProgressBar != null)
			{
				// PercentComplete is scaled by 100 and truncated, so 0.42 becomes 42 and 0.999
				// becomes 99.
				downloadProgressBar.Progress = (int)(100 * args.PercentComplete);
			}
		}

		private bool RequiredConnectionIsAvailable()
		{
			// Returns the live connectivity flag; when it is false, a dialog is shown before
			// returning.
			var available = CrossConnectivity.Current.IsConnected;
			if (!available)
			{
				var resources = ItemView.Resources;
				// The row's context is cast to AppCompatActivity to reach its fragment manager;
				// any other context type makes this cast throw.
				var fm = ((AppCompatActivity)ItemView.Context).SupportFragmentManager;
				var ocf = new OKDialogFragment();
				ocf.SetMessage(resources.GetText(Resource.String.no_network_connection_message));
				ocf.SetTitle(resources.GetText(Resource.String.no_network_connection_title));
				ocf.Show(fm.BeginTransaction(), "com.lorlatro.surgeonapp.CONNECTION_REQUIRED");
			}
			return available;
		}
	}
}
