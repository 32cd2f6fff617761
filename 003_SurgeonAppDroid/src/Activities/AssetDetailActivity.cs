/*
 * Shows one asset's detail screen: a metadata fragment, plus either an inline audio/video player
 * or a document thumbnail that opens in an external viewer. OnCreate reads the asset ID, position
 * and SOS flag from the intent or the saved bundle, binds the shared AssetDetail view model, and
 * redraws whenever its asset observable delivers an asset with an ID. Taps on the play/open button
 * go through BackgroundImageView_Click. Audio/video plays in a VideoView driven by an
 * SAMediaController, while documents are opened locally, awaited while downloading, or fetched by
 * a temporary download. Download status from DownloadManager drives the menu items, the progress
 * bars and the url field the player reads, and playback state survives pause, resume and
 * recreation through fields and the saved bundle.
 */
using System;
using System.Diagnostics;
using System.Threading;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Media;
using Android.OS;
using Android.Runtime;
using Android.Support.V4.App;
using Android.Support.V4.Content;
using Android.Support.V7.App;
using Android.Support.V7.Widget;
using Android.Util;
using Android.Views;
using Android.Widget;
using Lorlatro.Common;
using Lorlatro.Common.Helpers;
using Lorlatro.Common.Interfaces;
using Lorlatro.Common.Models;
using CommonServiceLocator;
using SurgeonApp.Common.Constants;
using SurgeonApp.Common.Helpers;
using SurgeonApp.Common.Managers;
using SurgeonApp.Droid.Fragments;
using SurgeonApp.Droid.Helpers;
using SurgeonApp.Droid.Interfaces;
using SurgeonApp.Droid.ViewModels;
using Java.IO;
using SurgeonApp.Common.ViewModels;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using DownloadManager = SurgeonApp.Common.Managers.DownloadManager;
using DownloadStatus = Lorlatro.Common.Helpers.DownloadStatus;

namespace SurgeonApp.Droid.Activities
{
	[Activity(Label = "", ConfigurationChanges = ConfigChanges.Orientation | ConfigChanges.ScreenSize, Name = "com.Lorlatro.SurgeonApp.AssetDetailActivity")]
	public class AssetDetailActivity : AppCompatActivity, View.IOnTouchListener, MediaPlayer.IOnErrorListener,
										IOnAssetSelectedListener, IOnShowBlockingPopupListener, IOnShowMenuChangedListener
	{
		/// <summary>
		/// Holds the asset-observable subscription made in InitViewModel; OnDestroy clears it so
		/// the view model no longer calls refreshUI on a finished activity.
		/// </summary>
		CompositeDisposable compositeDisposable = new CompositeDisposable();
		/// <summary>
		/// Resolved once, when the activity object is constructed; it supplies the FileProvider
		/// authority used in PrepAndPlay and ShowPDF.
		/// </summary>
		IDevice device = ServiceLocator.Current.GetInstance<IDevice>();

		/// <summary>
		/// Token passed to Images.SetProductImage for thumbnail loads; OnCreate cancels any earlier
		/// source before replacing it.
		/// </summary>
		CancellationTokenSource imageViewTokenSource;
		/// <summary>
		/// Set by DisplayTemporaryDocument. OnPause cancels it, and onProgressChanged checks it so
		/// that a cancelled temporary download does not open the viewer when a finished report
		/// arrives.
		/// </summary>
		CancellationTokenSource tempDownloadTokenSource;

		public string LocalFilePath;
		/// <summary>
		/// Rebuilt on every ShowPDF call after the previous source is cancelled.
		/// </summary>
		CancellationTokenSource showPDFTokenSource;

		ImageView placeholderImageView;
		ImageView playImageView;
		ImageView pdfImageView;

		ProgressBar video_view_progress_bar;
		ProgressBar asset_detail_pdf_loading_progress_bar;

		RelativeLayout asset_detail_video_layout;

		VideoView videoView;
		View frameLayout;

		Android.Support.V7.Widget.Toolbar mToolbar;
		/// <summary>
		/// Video layout params captured the first time a small screen goes landscape; rotating back
		/// to portrait restores them.
		/// </summary>
		ViewGroup.LayoutParams parms;

		FrameLayout fragmentContainer;

		/// <summary>
		/// Playback source written by updateUIDownloadStatus and read by PrepAndPlay. It holds the
		/// local path when the asset is downloaded or server-ready, otherwise the authenticated
		/// stream path for audio/video.
		/// </summary>
		string url;

		/// <summary>
		/// True only when both the width and the height exceed 600 dp; such screens keep the
		/// portrait layout when rotated.
		/// </summary>
		bool largeScreen;

		/// <summary>
		/// Bar inside downloadProgressContainer; onProgressChanged fills it from 0 to 100.
		/// </summary>
		ProgressBar downloadProgressBar;

		string authenticationToken;

		/// <summary>
		/// Read lazily from IApiParameters and cached; it is fetched again while the cached value
		/// is null or empty.
		/// </summary>
		string AuthenticationToken
		{
			get
			{
				if (string.IsNullOrEmpty(authenticationToken))
				{
					IApiParameters param = ServiceLocator.Current.GetInstance<IApiParameters>();
					authenticationToken = param.Get().AuthenticationToken;
				}
				return authenticationToken;
			}
		}

		private Progress<DownloadProgress> _progressReporter;
		/// <summary>
		/// Created on first access. The cancel click and OnDestroy null the field, so the next
		/// Downloading status builds a fresh reporter with no leftover handlers.
		/// </summary>
		private Progress<DownloadProgress> progressReporter
		{
			get
			{
				if (_progressReporter == null)
				{
					_progressReporter = new Progress<DownloadProgress>();
				}
				return _progressReporter;
			}
			set { _progressReporter = value; }
		}

		private MessageHandler _handler;
		/// <summary>
		/// Built on first use around mediaController, which is itself created lazily.
		/// </summary>
		private MessageHandler handler
		{
			get
			{
				if (_handler == null)
				{
					_handler = new MessageHandler(mediaController);
				}
				return _handler;
			}
		}

		DisplayMetrics _displayMetrics;
		/// <summary>
		/// Metrics are read once on first access; OnFullScreenChanged replaces the cached object
		/// with fresh metrics.
		/// </summary>
		DisplayMetrics displayMetrics
		{
			get
			{
				if (_displayMetrics == null)
				{
					_displayMetrics = new DisplayMetrics();
					WindowManager.DefaultDisplay.GetMetrics(_displayMetrics);
				}
				return _displayMetrics;
			}
		}

		/// <summary>
		/// Assigned in OnCreateOptionsMenu; updateUIDownloadStatus shows or hides them according to
		/// the download status.
		/// </summary>
		IMenuItem downloadMenuItem;
		IMenuItem removeDownloadMenuItem;

		/// <summary>
		/// Inflated in OnCreate with no parent and used as the download item's action view while a
		/// download runs; tapping it cancels the download.
		/// </summary>
		RelativeLayout downloadProgressContainer;

		public string AnalyticsKey { get { return Strings.AnalyticsScreenResourceDetail; } }

		public AssetDetailViewModel ViewModel { get; private set; }

		public Android.Support.V7.Widget.Toolbar Toolbar { get; set; }

		/// <summary>
		/// Runs show and hide on the media controller through posted messages. It holds the
		/// controller by weak reference, so queued messages do not keep it alive.
		/// </summary>
		protected class MessageHandler : Android.OS.Handler
		{
			private readonly System.WeakReference<SurgeonApp.Droid.Helpers.SAMediaController> mView;
			private SurgeonApp.Droid.Helpers.SAMediaController view
			{
				get
				{
					if (mView == null) return null;
					SurgeonApp.Droid.Helpers.SAMediaController v;
					mView.TryGetTarget(out v);
					return v;
				}
			}
			public MessageHandler(SurgeonApp.Droid.Helpers.SAMediaController view)
			{
				mView = new System.WeakReference<SurgeonApp.Droid.Helpers.SAMediaController>(view);
			}

			/// <summary>
			/// FADE_OUT hides the controller, SHOW shows it for DISPLAY_TIMEOUT milliseconds, and
			/// TOGGLE flips its current visibility. Other codes are ignored, and so are all
			/// messages once the controller has been collected.
			/// </summary>
			public override void HandleMessage(Message msg)
			{
				SurgeonApp.Droid.Helpers.SAMediaController view;
				mView.TryGetTarget(out view);
				if (view == null) return;

				switch (msg.What)
				{
					case FADE_OUT:
						view.Hide();
						break;
					case SHOW:
						view.Show(DISPLAY_TIMEOUT);
						break;
					case TOGGLE:
						if (view.IsShown)
						{
							view.Hide();
						}
						else
						{
							view.Show(DISPLAY_TIMEOUT);
						}
						break;
				}
			}
		}

		/// <summary>
		/// Builds the intent that opens this screen. The SOS extra is written only when true, and
		/// readers default it to false. parentActivity picks where OnBackPressed returns: Main,
		/// Search or CollectionDetail; any other value leads to MainActivity.
		/// </summary>
		public static Intent GetStartIntent(Context context, string assetId, int position, string parentActivity, bool isSOSItem = false)
		{
			var intent = new Intent(context, typeof(AssetDetailActivity));
			intent.PutExtra("com.Lorlatro.SurgeonApp.EXTRA_ASSET_ID", assetId);
			intent.PutExtra("com.Lorlatro.SurgeonApp.EXTRA_ASSET_POSITION", position);

			if (isSOSItem)
			{
				intent.PutExtra("com.Lorlatro.SurgeonApp.EXTRA_SOS_ITEM", true);
			}
			intent.PutExtra("com.Lorlatro.SurgeonApp.EXTRA_PARENT_ACTIVITY", parentActivity);
			return intent;
		}

		/// <summary>
		/// Touch listener for frameLayout once the video is prepared. A finger-down toggles the
		/// controller through Show, and returning true consumes every event.
		/// </summary>
		public bool OnTouch(View v, MotionEvent e)
		{
			if (e.ActionMasked == MotionEventActions.Down)
			{
				Show(DISPLAY_TIMEOUT);
			}
			return true;
		}

		/// <summary>
		/// Goes to the parent named in the parent-activity extra instead of popping the back stack.
		/// ClearTop with SingleTop reuses an existing instance of that parent. Intent.Extras must
		/// be non-null here, which GetStartIntent ensures.
		/// </summary>
		public override void OnBackPressed()
		{
			Intent intentParent;
			switch (Intent.Extras.GetString("com.Lorlatro.SurgeonApp.EXTRA_PARENT_ACTIVITY"))
			{
				case "Main":
					intentParent = new Intent(this, typeof(MainActivity));
					break;

				case "Search":
					intentParent = new Intent(this, typeof(SearchActivity));
					break;

				case "CollectionDetail":
					intentParent = new Intent(this, typeof(CollectionDetailActivity));
					break;

				default:
					intentParent = new Intent(this, typeof(MainActivity));
					break;
			}
			intentParent.SetFlags(ActivityFlags.ClearTop | ActivityFlags.SingleTop);
			NavUtils.NavigateUpTo(this, intentParent);
		}

		protected override void OnCreate(Bundle savedInstanceState)
		{
			// Must run before base.OnCreate and SetContentView, because window features can only
			// be requested before content is set.
			this.Window.RequestFeature(WindowFeatures.ActionBarOverlay);
			base.OnCreate(savedInstanceState);
			SetContentView(Resource.Layout.AssetDetail);

			// Example: a 1080x1920 px screen at density 3 is 360x640 dp, so it is not large,
			// because both sides must exceed 600 dp.
			largeScreen = ConvertPixelsToDp(displayMetrics.WidthPixels) > 600 && ConvertPixelsToDp(displayMetrics.HeightPixels) > 600;

			mToolbar = FindViewById<Android.Support.V7.Widget.Toolbar>(Resource.Id.toolbar);

			if (mToolbar != null)
			{
				SetSupportActionBar(mToolbar);
				SupportActionBar.SetDisplayHomeAsUpEnabled(true);
				SupportActionBar.SetHomeButtonEnabled(false);
				var frameBorderDrawable = global::Android.Support.V4.Content.ContextCompat.GetDrawable(this, Resource.Drawable.frame_border);
				SupportActionBar.SetBackgroundDrawable(frameBorderDrawable);
			}

			// Null on a fresh activity; otherwise this stops thumbnail loads still running from an
			// earlier source.
			if (imageViewTokenSource != null)
			{
				imageViewTokenSource.Cancel();
			}
			imageViewTokenSource = new CancellationTokenSource();

			var position = -1;
			bool isSosItem = false;

			string assetId;
			// A fresh launch reads the intent, and a recreation reads the bundle that
			// OnSaveInstanceState filled from the same extras. The position defaults to -1 in both
			// cases.
			if (savedInstanceState == null)
			{
				assetId = Intent.GetStringExtra("com.Lorlatro.SurgeonApp.EXTRA_ASSET_ID");
				isSosItem = Intent.GetBooleanExtra("com.Lorlatro.SurgeonApp.EXTRA_SOS_ITEM", false);
				position = Intent.GetIntExtra("com.Lorlatro.SurgeonApp.EXTRA_ASSET_POSITION", -1);
			}
			else
			{
				assetId = savedInstanceState.GetString("com.Lorlatro.SurgeonApp.EXTRA_ASSET_ID");
				isSosItem = savedInstanceState.GetBoolean("com.Lorlatro.SurgeonApp.EXTRA_SOS_ITEM", false);
				position = savedInstanceState.GetInt("com.Lorlatro.SurgeonApp.EXTRA_ASSET_POSITION", -1);
			}

			// Binds the view model before the views below are looked up. The subscription observes
			// on the current synchronization context, so refreshUI is posted rather than run
			// inline.
			InitViewModel(assetId, position, isSosItem);

			placeholderImageView = FindViewById<ImageView>(Resource.Id.placeholderImageView);
			playImageView = FindViewById<ImageView>(Resource.Id.playImageView);
			pdfImageView = FindViewById<ImageView>(Resource.Id.pdfImageView);
			fragmentContainer = FindViewById<FrameLayout>(Resource.Id.fragmentContainer);
			asset_detail_video_layout = FindViewById<RelativeLayout>(Resource.Id.asset_detail_video_layout);

			video_view_progress_bar = FindViewById<ProgressBar>(Resource.Id.video_view_progress_bar);
			asset_detail_pdf_loading_progress_bar = FindViewById<ProgressBar>(Resource.Id.asset_detail_pdf_loading_progress_bar);
			downloadProgressContainer = (RelativeLayout)LayoutInflater.Inflate(Resource.Layout.ProgressBarLayout, null);
			downloadProgressBar = downloadProgressContainer.FindViewById<ProgressBar>(Resource.Id.download_progress_bar);
			// Cancels the download for this asset and view type, hides the document bar and
			// detaches the reporter. Nulling the field makes the next Downloading status create a
			// new reporter.
			downloadProgressContainer.Click += (sender, e) =>
			{
				ManagerBase<DownloadManager>.Shared.CancelDownload(ViewModel.Asset.Id, ViewModel.ViewType);
				asset_detail_pdf_loading_progress_bar.Visibility = ViewStates.Gone;
				if (_progressReporter != null)
				{
					_progressReporter.ProgressChanged -= onProgressChanged;
					_progressReporter = null;
					downloadProgressBar.Progress = 0;
				}
			};

			// On recreation the playback fields come back from the bundle, and the metadata
			// fragment is not added again because the fragment manager restores it. A fresh launch
			// adds it once.
			if (savedInstanceState != null)
			{
				currentPosition = savedInstanceState.GetInt("currentPosition");
				wasVideoPlaying = savedInstanceState.GetBoolean("wasVideoPlaying", false);
			}
			else
			{
				AssetDetailMetaDataFragment metaDataFragment = AssetDetailMetaDataFragment.NewInstance();
				Android.Support.V4.App.FragmentTransaction transaction = SupportFragmentManager.BeginTransaction();
				transaction.Add(Resource.Id.fragmentContainer, metaDataFragment);
				transaction.Commit();
			}

			// Starting in landscape on a small screen hides the metadata and stretches the player
			// to match its parent (-1 is MATCH_PARENT). The original params are saved first so
			// portrait can restore them.
			if (Resources.Configuration.Orientation == Android.Content.Res.Orientation.Landscape && (!largeScreen))
			{
				parms = parms ?? asset_detail_video_layout.LayoutParameters;

				fragmentContainer.Visibility = ViewStates.Gone;
				asset_detail_video_layout.LayoutParameters = new LinearLayout.LayoutParams(-1, -1);
				mediaController.DisplayFullscreen = false;
			}
		}

		private SAMediaController _mediaController;
		/// <summary>
		/// Created on first use and registers this activity as its listener.
		/// </summary>
		private SAMediaController mediaController
		{
			get
			{
				if (_mediaController == null)
				{
					_mediaController = new SAMediaController(this);
					_mediaController.listner = this;
				}
				return _mediaController;
			}
		}

		/// <summary>
		/// True when playback should resume after a pause, a popup or a recreation. OnPause and
		/// OnPopupVisibilityChanged set it, and OnCreate restores it from the bundle.
		/// </summary>
		bool wasVideoPlaying = false;

		/// <summary>
		/// Milliseconds passed to the controller's Show.
		/// </summary>
		const int DISPLAY_TIMEOUT = 4000;
		/// <summary>
		/// Message codes understood by MessageHandler.HandleMessage.
		/// </summary>
		const int FADE_OUT = 1;
		const int SHOW = 2;
		const int TOGGLE = 3;

		/// <summary>
		/// Last playback position in milliseconds, captured in OnPause and saved in the bundle;
		/// VideoView_Prepared seeks to it when it is positive.
		/// </summary>
		int currentPosition = 0;

		protected override void OnResume()
		{
			base.OnResume();

			// After playback has started, resume only rewires the Prepared, Completion and error
			// handlers (prep false, setup true) and sets the source again. Otherwise it shows the
			// play button and hides the matching spinner.
			if (wasVideoPlaying || currentPosition != 0)
			{
				PrepAndPlay(false, true);
			}
			else if (ViewModel.Asset != null && ViewModel.Asset.AudioVideoType)
			{
				playImageView.Visibility = ViewStates.Visible;
				placeholderImageView.Visibility = ViewStates.Visible;
				video_view_progress_bar.Visibility = ViewStates.Gone;
			}
			else
			{
				playImageView.Visibility = ViewStates.Visible;
				asset_detail_pdf_loading_progress_bar.Visibility = ViewStates.Gone;
			}

			// Subscribed here and removed in OnPause, so status changes reach the UI only while
			// the activity is resumed.
			ViewModel.OnAssetDownloadStatusChanged += AssetDownloadStatusChanged;
		}

		protected override void OnPause()
		{
			base.OnPause();
			// Cancels any temporary document download; onProgressChanged checks this source before
			// it opens the viewer.
			tempDownloadTokenSource?.Cancel();

			if (videoView != null)
			{
				wasVideoPlaying = false;
				// Playback counts as active when the view is playing or the play button is hidden,
				// which also covers a video that is still preparing after a tap.
				if (videoView.IsPlaying || !playImageView.IsShown)
				{
					wasVideoPlaying = true;
					videoView.Pause();
				}

				// Handlers are detached while paused; OnResume adds them back through
				// PrepAndPlay's Setup.
				videoView.Prepared -= VideoView_Prepared;
				videoView.Completion -= VideoView_Completion;
				videoView.Touch -= VideoView_Touch;
				videoView.SetOnErrorListener(null);

				currentPosition = videoView.CurrentPosition;
			}
			ViewModel.OnAssetDownloadStatusChanged -= AssetDownloadStatusChanged;
		}

		/// <summary>
		/// Re-adds the view model handlers that OnStop removed, then refreshes the menu and url,
		/// because the status may have changed while the activity was stopped.
		/// </summary>
		protected override void OnRestart()
		{
			base.OnRestart();
			ViewModel.AddEventHandlers();
			updateUIDownloadStatus();
		}

		protected override void OnStop()
		{
			ViewModel.RemoveEventHandlers();
			base.OnStop();
		}

		/// <summary>
		/// Handles rotation in place, because the activity declares orientation and screen-size
		/// changes itself, so OnCreate does not rerun. On small screens, landscape hides the
		/// metadata and fills the screen with the player, and portrait restores the params saved
		/// the first time.
		/// </summary>
		public override void OnConfigurationChanged(Android.Content.Res.Configuration newConfig)
		{
			base.OnConfigurationChanged(newConfig);

			if ((!largeScreen))
			{
				parms = parms ?? asset_detail_video_layout.LayoutParameters;

				if (newConfig.Orientation == Android.Content.Res.Orientation.Landscape)
				{
					fragmentContainer.Visibility = ViewStates.Gone;
					asset_detail_video_layout.LayoutParameters = new LinearLayout.LayoutParams(-1, -1);
					if (mediaController != null)
						mediaController.DisplayFullscreen = false;
				}
				else if (newConfig.Orientation == Android.Content.Res.Orientation.Portrait)
				{
					fragmentContainer.Visibility = ViewStates.Visible;
					asset_detail_video_layout.LayoutParameters = parms;
					if (mediaController != null)
						mediaController.DisplayFullscreen = true;
				}
			}
			// Re-applies full-screen sizing with the new metrics; on a small screen in landscape,
			// OnFullScreenChanged returns early.
			if (fullscreen)
				OnFullScreenChanged(fullscreen);
		}

		protected override void OnSaveInstanceState(Bundle outState)
		{
			base.OnSaveInstanceState(outState);
			if (videoView != null)
				videoView.Pause();

			// The asset extras are copied from the launching intent rather than from the view
			// model, so a recreated screen reopens the same asset.
			outState.PutString("asset", Intent.GetStringExtra("asset"));
			outState.PutString("com.Lorlatro.SurgeonApp.EXTRA_ASSET_ID", Intent.GetStringExtra("com.Lorlatro.SurgeonApp.EXTRA_ASSET_ID"));
			outState.PutInt("com.Lorlatro.SurgeonApp.EXTRA_ASSET_POSITION", Intent.GetIntExtra("com.Lorlatro.SurgeonApp.EXTRA_ASSET_POSITION", -1));
			outState.PutBoolean("com.Lorlatro.SurgeonApp.EXTRA_SOS_ITEM", Intent.GetBooleanExtra("com.Lorlatro.SurgeonApp.EXTRA_SOS_ITEM", false));
			outState.PutBoolean("wasVideoPlaying", wasVideoPlaying);
			outState.PutInt("currentPosition", currentPosition);
		}

		protected override void OnDestroy()
		{
			video_view_progress_bar.Visibility = ViewStates.Visible;
			if (videoView != null)
			{
				videoView?.Dispose();
				videoView = null;
			}

			if (_progressReporter != null)
			{
				_progressReporter.ProgressChanged -= onProgressChanged;
				_progressReporter = null;
			}

			handler?.Dispose();

			// Disposes the view model subscription made in InitViewModel.
			compositeDisposable.Clear();

			base.OnDestroy();
		}

		/// <summary>
		/// Tells the framework that Up navigation to any target should start a new task with a
		/// synthesized back stack.
		/// </summary>
		public override bool ShouldUpRecreateTask(Intent targetIntent)
		{
			return true;
		}

		/// <summary>
		/// Keeps the download items for updateUIDownloadStatus and hides the favorite item. It then
		/// applies the current status now that the items exist.
		/// </summary>
		public override bool OnCreateOptionsMenu(IMenu menu)
		{
			MenuInflater.Inflate(Resource.Menu.AssetDetail, menu);

			downloadMenuItem = menu.FindItem(Resource.Id.action_download);
			removeDownloadMenuItem = menu.FindItem(Resource.Id.Action_Remove_Downloaded_File);

			IMenuItem favoriteMenuItem = menu.FindItem(Resource.Id.Action_Add_To_Favorites);
			favoriteMenuItem.SetVisible(false);

			updateUIDownloadStatus();

			return base.OnCreateOptionsMenu(menu);
		}

		/// <summary>
		/// Each asset action sends a local interaction broadcast and a LogManager event. A download
		/// also needs API connectivity, otherwise the connection dialog appears, and the favorites
		/// items only log. Returns true for every item, including unknown ones.
		/// </summary>
		public override bool OnOptionsItemSelected(IMenuItem item)
		{
			var itemId = item.ItemId;
			switch (itemId)
			{
				case Resource.Id.action_share:
					sendAssetInteractionBroadcast(Strings.AnalyticsActionShare);
					ManagerBase<LogManager>.Shared?.SendEvent(Strings.AnalyticsCategoryFromViewType(ViewModel.ViewType), Strings.AnalyticsActionMenuItemSelected, Strings.LabelForMenuAction(Strings.AnalyticsActionShare));
					ViewModel.ShareCommand?.Execute(null);
					break;
				case Resource.Id.Action_Add_To_Favorites:
				case Resource.Id.Action_Remove_From_Favorites:
					ManagerBase<LogManager>.Shared?.SendEvent(Strings.AnalyticsCategoryFromViewType(ViewModel.ViewType), Strings.AnalyticsActionMenuItemSelected, Strings.LabelForMenuAction(Strings.AnalyticsActionAddToFavorites));
					break;
				case Resource.Id.action_download:
					sendAssetInteractionBroadcast(Strings.AnalyticsActionDownload);
					if (ViewModel.CanConnectToAPI())
					{
						if (ViewModel.DownloadCommand.CanExecute(null))
						{
							ViewModel.DownloadCommand.Execute(null);
							ManagerBase<LogManager>.Shared?.SendEvent(Strings.AnalyticsCategoryFromViewType(ViewModel.ViewType), Strings.AnalyticsActionMenuItemSelected, Strings.LabelForMenuAction(Strings.AnalyticsActionDownload));
						}
					}
					else
					{
						DisplayRequiredConnectionMessage();
					}
					break;
				case Resource.Id.Action_Remove_Downloaded_File:
					sendAssetInteractionBroadcast(Strings.AnalyticsActionDelete);
					if (ViewModel.DeleteCommand.CanExecute(null))
					{
						ManagerBase<LogManager>.Shared?.SendEvent(Strings.AnalyticsCategoryFromViewType(ViewModel.ViewType), Strings.AnalyticsActionMenuItemSelected, Strings.LabelForMenuAction(Strings.AnalyticsActionDelete));
						ViewModel.DeleteCommand.Execute(null);
					}
					break;
				// Up goes to the parent declared for this activity when there is one; otherwise it
				// falls back to OnBackPressed and its parent extra.
				case Android.Resource.Id.Home:
					Intent upIntent = NavUtils.GetParentActivityIntent(this);
					if (upIntent != null)
					{
						if (NavUtils.ShouldUpRecreateTask(this, upIntent))
						{
							// This activity is NOT part of this app's task, so create a new task
							// when navigating up, with a synthesized back stack.
							Android.Support.V4.App.TaskStackBuilder.Create(this).AddNextIntentWithParentStack(upIntent).StartActivities();
						}
						else
						{
							// This activity is part of this app's task, so simply navigate up to the logical parent activity.
							NavUtils.NavigateUpTo(this, upIntent);
						}
					}
					else
					{
						OnBackPressed();
					}
					break;
				case Resource.Id.Closed:
					Finish();
					break;
			}
			return true;
		}

		/// <summary>
		/// Ignores events for other assets. The refresh is posted to the application's main-thread
		/// context because the event may arrive on another thread.
		/// </summary>
		protected void AssetDownloadStatusChanged(object sender, ResourceStatusChangedEventArgs args)
		{
			if (args == null) return;

			if (ViewModel.Asset != null && ViewModel.Asset.Id == args.Id)
			{
				// Needs to be called in main thread
				Android.App.Application.SynchronizationContext.Post(o =>
				{
					updateUIDownloadStatus();
				}, null);
			}
		}

		/// <summary>
		/// Redraws the media area for the current asset. Audio/video gets a play button over a
		/// placeholder: a fixed audio image for file type aud, otherwise the thumbnail when a URL
		/// exists. It also finds the video views. Documents get an open button over their
		/// thumbnail.
		/// </summary>
		void refreshUI()
		{
			if (ViewModel.Asset == null) { return; }

			if (ViewModel.Asset.AudioVideoType)
			{
				playImageView.SetImageResource(Resource.Drawable.PlayButton);
				if (ViewModel.Asset.FileType.ToLower() == "aud")
				{
					placeholderImageView.SetImageResource(Resource.Drawable.audio_placeholder);
				}
				else if (!string.IsNullOrWhiteSpace(ViewModel.Asset.ThumbnailUrl))
				{
					Images.SetProductImage(placeholderImageView, ViewModel.Asset, imageViewTokenSource.Token);
				}
				playImageView.Visibility = ViewStates.Visible;
				playImageView.Click += BackgroundImageView_Click;

				frameLayout = FindViewById<View>(Resource.Id.frameLayout);
				videoView = FindViewById<VideoView>(Resource.Id.videoView);

			}
			else
			{
				playImageView.SetImageResource(Resource.Drawable.OpenButton);
				if (!string.IsNullOrWhiteSpace(ViewModel.Asset.ThumbnailUrl))
				{
					Images.SetProductImage(pdfImageView, ViewModel.Asset, imageViewTokenSource.Token);
				}
				pdfImageView.Visibility = ViewStates.Visible;

				playImageView.Visibility = ViewStates.Visible;
				playImageView.Click += BackgroundImageView_Click;
			}

			// The menu items exist only after OnCreateOptionsMenu, and that method calls
			// updateUIDownloadStatus itself when it runs later.
			if (downloadMenuItem != null)
			{
				updateUIDownloadStatus();
			}
		}

		private void InitViewModel(string assetId, int postion, bool isSosItem)
		{
			// Takes the shared AssetDetail instance from the locator and subscribes before calling
			// Init; only assets with a non-empty ID trigger refreshUI.
			ViewModel = ViewModelLocator.Shared.AssetDetail;
			ViewModel.IsSosItem = isSosItem;
			compositeDisposable.Add(ViewModel.AssetObservable().ObserveOn(SynchronizationContext.Current).Subscribe(obj =>
			{
				if (obj != null && !string.IsNullOrEmpty(obj.Id))
				{
					refreshUI();
				}
			}));

			ViewModel.Init(assetId, postion);
			ViewModel.RefreshRelatedAssets(assetId);
		}

		void updateUIDownloadStatus()
		{
			if (ViewModel.Asset == null) { return; }

			// Status is looked up by asset ID and hash. Downloaded or ServerReady selects the
			// local URL. Otherwise audio/video selects an authenticated stream path, and a
			// non-local document leaves url unchanged.
			DownloadStatus downloadStatus = ManagerBase<DownloadManager>.Shared.DownloadStatusForAsset(ViewModel.Asset.Id, ViewModel.Asset.Hash);

			if (downloadStatus == DownloadStatus.Downloaded || downloadStatus == DownloadStatus.ServerReady)
			{
				url = ViewModel.Asset.LocalUrl;
			}
			else if (ViewModel.Asset.AudioVideoType)
			{
				url = ViewModel.Asset.GetStreamPath(AuthenticationToken);
			}

			switch (downloadStatus)
			{
				case DownloadStatus.Downloaded:
					downloadMenuItem.SetActionView(null);
					downloadMenuItem.SetVisible(false);
					removeDownloadMenuItem.SetVisible(true);
					downloadMenuItem.SetActionView(null);
					break;
				// While downloading, the progress container replaces the download icon and the
				// reporter is registered with the manager. Removing the handler before adding it
				// keeps exactly one onProgressChanged subscription across repeated calls.
				case DownloadStatus.Downloading:
					downloadMenuItem.SetActionView(downloadProgressContainer);
					downloadMenuItem.SetVisible(true);
					removeDownloadMenuItem.SetVisible(false);
					progressReporter.ProgressChanged -= onProgressChanged;
					progressReporter.ProgressChanged += onProgressChanged;
					ManagerBase<DownloadManager>.Shared.SetAssetProgressListener(ViewModel.Asset.Id, progressReporter);
					break;
				// Extracting swaps the play button for a determinate 0 to 100 bar in the media
				// area, fed by the same reporter.
				case DownloadStatus.Extracting:
					playImageView.Visibility = ViewStates.Gone;
					asset_detail_pdf_loading_progress_bar.Indeterminate = false;
					asset_detail_pdf_loading_progress_bar.Max = 100;
					asset_detail_pdf_loading_progress_bar.Progress = 0;
					asset_detail_pdf_loading_progress_bar.Visibility = ViewStates.Visible;

					progressReporter.ProgressChanged -= onProgressChanged;
					progressReporter.ProgressChanged += onProgressChanged;
					ManagerBase<DownloadManager>.Shared.SetAssetProgressListener(ViewModel.Asset.Id, progressReporter);
					break;
				// ServerReady leaves the download item as it was and only hides the remove item.
				case DownloadStatus.ServerReady:
					removeDownloadMenuItem.SetVisible(false);
					playImageView.Visibility = ViewStates.Visible;
					break;
				// Any other status offers the download item with its plain icon.
				default:
					downloadMenuItem.SetVisible(true);
					downloadMenuItem.SetActionView(null);
					removeDownloadMenuItem.SetVisible(false);
					break;
			}
		}

		private void DisplayWaitMessage()
		{
			video_view_progress_bar.Visibility = ViewStates.Visible;
		}

		private void ClearWaitMessage()
		{
			video_view_progress_bar.Visibility = ViewStates.Gone;
		}

		/// <summary>
		/// Pauses when a popup appears and resumes when it closes, but only if this method did the
		/// pausing; the flag is cleared after resuming.
		/// </summary>
		public void OnPopupVisibilityChanged(bool showing)
		{
			if (videoView == null) { return; }

			if (showing && videoView.IsPlaying)
			{
				videoView.Pause();
				wasVideoPlaying = true;
			}
			else if (!showing && wasVideoPlaying)
			{
				videoView.Start();
				wasVideoPlaying = false;
			}
		}

		/// <summary>
		/// Returning true marks the error as handled, so VideoView shows no error dialog of its own
		/// and does not fire Completion. Removing the click handler before adding it leaves exactly
		/// one on the play button.
		/// </summary>
		public bool OnError(MediaPlayer mp, [GeneratedEnum] MediaError what, int extra)
		{
			video_view_progress_bar.Visibility = ViewStates.Gone;
			UnPrep();
			placeholderImageView.Visibility = ViewStates.Visible;
			playImageView.Visibility = ViewStates.Visible;
			playImageView.Click -= BackgroundImageView_Click;
			playImageView.Click += BackgroundImageView_Click;

			var dialog = new OKDialogFragment();
			dialog.SetMessage(this.Resources.GetText(Resource.String.asset_detail_network_loading_error));
			dialog.Show(this.SupportFragmentManager, "VIDEO_QUALITY_DOWNLOAD_SIZE_WARNING");

			return true;
		}

		/// <summary>
		/// Reveals the video area, while audio keeps its placeholder because it has no picture.
		/// With saved state it seeks and starts, then pauses at once if playback was not active.
		/// Example: currentPosition 30000 with wasVideoPlaying false holds paused at 30 seconds.
		/// </summary>
		private void VideoView_Prepared(object sender, EventArgs e)
		{
			frameLayout.Visibility = ViewStates.Visible;
			video_view_progress_bar.Visibility = ViewStates.Gone;
			if (ViewModel.Asset.FileType.ToLower() != "aud")
			{
				placeholderImageView.Visibility = ViewStates.Gone;
			}

			if (wasVideoPlaying || currentPosition > 0)
			{
				videoView.SeekTo(currentPosition);
				videoView.Start();
				if (!wasVideoPlaying)
				{
					videoView.Pause();
				}
			}
			else
			{
				videoView.Start();
			}
			// Touch handling is added only once the video is prepared; UnPrep and OnPause remove
			// it.
			videoView.Touch += VideoView_Touch;
			frameLayout.SetOnTouchListener(this);

			Show(DISPLAY_TIMEOUT);
		}

		private void VideoView_Touch(object sender, View.TouchEventArgs e)
		{
			if (e.Event.ActionMasked == MotionEventActions.Down)
			{
				Show(DISPLAY_TIMEOUT);
			}
		}

		/// <summary>
		/// Resets to the placeholder and play button. UnPrep then removes the Prepared and
		/// Completion handlers, so the next tap's PrepAndPlay adds them exactly once.
		/// </summary>
		private void VideoView_Completion(object sender, EventArgs e)
		{
			placeholderImageView.Visibility = ViewStates.Visible;
			frameLayout.Visibility = ViewStates.Gone;
			playImageView.Visibility = ViewStates.Visible;
			playImageView.Click += BackgroundImageView_Click;
			frameLayout.SetOnTouchListener(null);
			videoView.Touch -= VideoView_Touch;
			UnPrep();
		}

		/// <summary>
		/// Attaches the controller to the VideoView, anchored on it.
		/// </summary>
		private void Prep()
		{
			mediaController.SetAnchorView(videoView);
			videoView.SetMediaController(mediaController);
		}

		/// <summary>
		/// Tolerates null views; it detaches the playback event handlers and the frame's touch
		/// listener.
		/// </summary>
		private void UnPrep()
		{
			if (videoView != null)
			{
				videoView.Prepared -= VideoView_Prepared;
				videoView.Completion -= VideoView_Completion;
				videoView.Touch -= VideoView_Touch;
			}
			if (frameLayout != null)
				frameLayout.SetOnTouchListener(null);
		}

		/// <summary>
		/// Wires the playback events and makes this activity the error listener that receives
		/// OnError.
		/// </summary>
		private void Setup()
		{
			if (videoView != null)
			{
				videoView.Prepared += VideoView_Prepared;
				videoView.Completion += VideoView_Completion;
				videoView.SetOnErrorListener(this);
			}
		}

		/// <summary>
		/// Loads url into the VideoView, and playback begins in VideoView_Prepared. An existing
		/// file is wrapped in a FileProvider content URI; anything else is parsed as a network URI.
		/// Any exception here shows the same network error dialog as OnError.
		/// </summary>
		private void PrepAndPlay(bool prep = true, bool setup = true)
		{
			if (prep)
				Prep();

			if (setup)
				Setup();

			DisplayWaitMessage();

			try
			{
				var assetPath = new Java.IO.File(url);
				if (assetPath.Exists())
				{
					var uri = FileProvider.GetUriForFile(this, device.PDFAuthority(), assetPath);
					videoView.SetVideoURI(uri);
				}
				else
				{
					videoView.SetVideoURI(Android.Net.Uri.Parse(url));
				}
			}
			catch (Exception)
			{
				ClearWaitMessage();
				UnPrep();
				placeholderImageView.Visibility = ViewStates.Visible;
				playImageView.Visibility = ViewStates.Visible;
				var dialog = new OKDialogFragment();
				dialog.SetMessage(this.Resources.GetText(Resource.String.asset_detail_network_loading_error));
				dialog.Show(this.SupportFragmentManager, "VIDEO_QUALITY_DOWNLOAD_SIZE_WARNING");
			}
		}

		public void Show()
		{
			Show(DISPLAY_TIMEOUT);
		}

		/// <summary>
		/// Posts TOGGLE to the handler, so each call hides the controller when it is shown and
		/// otherwise shows it for DISPLAY_TIMEOUT milliseconds.
		/// </summary>
		public void Show(int timeout)
		{
			handler.SendEmptyMessage(TOGGLE);
		}

		/// <summary>
		/// Offline with no local copy shows the connection dialog. Audio/video starts playback and
		/// drops the click handler so repeated taps do not restart it. Documents open locally, show
		/// the bar while a download runs so onProgressChanged can open them when done, or start a
		/// temporary download.
		/// </summary>
		async void BackgroundImageView_Click(object sender, EventArgs e)
		{
			sendAssetInteractionBroadcast(Strings.AnalyticsActionViewed);
			DownloadStatus downloadStatus = ManagerBase<DownloadManager>.Shared.DownloadStatusForAsset(ViewModel.Asset.Id, ViewModel.Asset.Hash);
			bool assetIsLocal = downloadStatus == DownloadStatus.Downloaded || downloadStatus == DownloadStatus.ServerReady;

			if (!ViewModel.CanConnectToAPI() && !assetIsLocal)
			{
				DisplayRequiredConnectionMessage();
				return;
			}

			if (ViewModel.Asset.AudioVideoType)
			{
				PrepAndPlay();
				playImageView.Visibility = ViewStates.Gone;
				playImageView.Click -= BackgroundImageView_Click;
			}
			else
			{
				if (assetIsLocal)
				{
					ShowPDF(ViewModel.Asset.LocalUrl);
				}
				else if (downloadStatus == DownloadStatus.Downloading)
				{
					asset_detail_pdf_loading_progress_bar.Visibility = ViewStates.Visible;
				}
				else
				{
					await DisplayTemporaryDocument(ViewModel.Asset);
				}
			}
		}

		/// <summary>
		/// Replaces any earlier temporary download. Because of ConfigureAwait(false), code after
		/// the await may resume off the UI thread, and this method touches no views after it.
		/// </summary>
		private async Task DisplayTemporaryDocument(AssetItem assetItem)
		{
			tempDownloadTokenSource?.Cancel();
			tempDownloadTokenSource = new CancellationTokenSource();
			await ManagerBase<DownloadManager>.Shared
				.DownloadAssetAsync(assetItem, ViewModel.ViewType, tempDownloadTokenSource.Token, null, true)
				.ConfigureAwait(false);
		}

		/// <summary>
		/// Opens the file in an external app through a FileProvider URI with read permission
		/// granted and the MIME type from the content resolver. With no matching app it shows a
		/// toast; an empty path falls to the general catch and toasts the exception message.
		/// </summary>
		void ShowPDF(string path)
		{
			ManagerBase<LogManager>.Shared?.SendEvent(Strings.AnalyticsCategoryFromViewType(ViewModel.ViewType), "View_Selected", Strings.LabelForViewAsset(ViewModel.Asset));

			if (showPDFTokenSource != null)
			{
				showPDFTokenSource.Cancel(); ;
			}
			showPDFTokenSource?.Cancel();
			showPDFTokenSource = new CancellationTokenSource();
			var token = showPDFTokenSource.Token;
			try
			{
				token.ThrowIfCancellationRequested();

				if (!string.IsNullOrWhiteSpace(path))
				{
					var assetFile = new Java.IO.File(path);

					var uri = FileProvider.GetUriForFile(this, device.PDFAuthority(), assetFile);
					var intent = new Intent(Intent.ActionView);
					intent.SetDataAndType(uri, this.ContentResolver.GetType(uri));
					intent.AddFlags(ActivityFlags.GrantReadUriPermission);
					StartActivity(intent);
				}
				else
				{
					throw new Exception();
				}
			}
			catch (ActivityNotFoundException)
			{
				Toast.MakeText(this, Resources.GetText(Resource.String.PDFAppNotFound), ToastLength.Long).Show();
				return;
			}
			catch (OperationCanceledException)
			{
				return;
			}
			catch (Exception exception)
			{
				Toast.MakeText(this, exception.Message, ToastLength.Long).Show();
				return;
			}
		}

		/// <summary>
		/// Opens a related asset in a new detail screen. Its parent is "AssetDetail", which
		/// OnBackPressed sends to MainActivity through its default case.
		/// </summary>
		public void OnDisplayAssetDetailSelected(AssetItem asset, ViewType viewType)
		{
			Intent assetDetailIntent = AssetDetailActivity.GetStartIntent(this, asset.Id, asset.Position, "AssetDetail");
			StartActivity(assetDetailIntent);
		}

		/// <summary>
		/// Shown when an action needs the API and CanConnectToAPI is false.
		/// </summary>
		private void DisplayRequiredConnectionMessage()
		{
			var resources = this.Resources;
			var fragmentManager = this.SupportFragmentManager;
			var dialog = new OKDialogFragment();
			dialog.SetMessage(resources.GetText(Resource.String.NetworkConnectionIsRequired));
			dialog.SetTitle(resources.GetText(Resource.String.NetworkConnectionRequiredTitle));
			dialog.Show(fragmentManager.BeginTransaction(), "com.lorlatro.surgeonapp.CONNECTION_REQUIRED");
		}

		public void OnMenuVisibilityChanged(ViewStates visibility) { }

		/// <summary>
		/// Last state passed to OnFullScreenChanged; OnConfigurationChanged re-applies it after
		/// rotation.
		/// </summary>
		bool fullscreen;
		/// <summary>
		/// Dp size of the normal layout, captured on entering fullscreen and cleared on leaving so
		/// the next entry reads it again.
		/// </summary>
		int? dpHeight, dpWidth;
		ViewGroup.LayoutParams videoParms;

		/// <summary>
		/// Refreshes the metrics so the full-screen size matches the current orientation. Entering
		/// captures the normal size in dp before resizing the params to the screen's pixel size,
		/// and leaving converts that dp back to pixels. Example: 600 px at density 2 is stored as
		/// 300 dp and restored as 600 px. A small screen in landscape returns early without
		/// recording the state.
		/// </summary>
		public void OnFullScreenChanged(bool fullscreen)
		{
			_displayMetrics = new DisplayMetrics();
			WindowManager.DefaultDisplay.GetMetrics(_displayMetrics);

			if (Resources.Configuration.Orientation == Android.Content.Res.Orientation.Landscape && (!largeScreen)) { return; }

			videoParms = videoParms ?? asset_detail_video_layout.LayoutParameters;
			dpHeight = dpHeight ?? ConvertPixelsToDp(videoParms.Height);
			dpWidth = dpWidth ?? ConvertPixelsToDp(videoParms.Width);

			if (fullscreen)
			{
				ViewGroup.LayoutParams parms = asset_detail_video_layout.LayoutParameters;
				parms.Width = displayMetrics.WidthPixels;
				parms.Height = displayMetrics.HeightPixels;
				asset_detail_video_layout.LayoutParameters = parms;
			}
			else
			{
				videoParms.Height = ConvertDpToPixels(dpHeight.Value);
				videoParms.Width = ConvertDpToPixels(dpWidth.Value);
				dpHeight = null;
				dpWidth = null;

				asset_detail_video_layout.LayoutParameters = videoParms;
			}
			this.fullscreen = fullscreen;
		}

		/// <summary>
		/// The negative layout constants (wrap content, match parent) pass through unchanged so the
		/// params keep their meaning. Other values are divided by density and truncated. Example:
		/// 1080 px at density 2.625 gives 411 dp.
		/// </summary>
		private int ConvertPixelsToDp(float pixelValue)
		{
			if (pixelValue == ViewGroup.LayoutParams.WrapContent || pixelValue == ViewGroup.LayoutParams.MatchParent || pixelValue == ViewGroup.LayoutParams.FillParent)
				return (int)pixelValue;

			var dp = (int)((pixelValue) / this.Resources.DisplayMetrics.Density);

			return dp;
		}

		/// <summary>
		/// Mirror of ConvertPixelsToDp: the layout constants pass through, and other values are
		/// multiplied by density and truncated. Example: 300 dp at density 2.625 is 787.5, stored
		/// as 787 px.
		/// </summary>
		private int ConvertDpToPixels(float dp)
		{
			if (dp == ViewGroup.LayoutParams.WrapContent || dp == ViewGroup.LayoutParams.MatchParent || dp == ViewGroup.LayoutParams.FillParent)
				return (int)dp;

			var d = Resources.DisplayMetrics.Density;

			var pixel = (int)(dp * d);

			return pixel;
		}

		/// <summary>
		/// Ignores cancelled and failed reports. PercentComplete is treated as a fraction, so 0.42
		/// shows as 42 on both bars.
		/// </summary>
		private void onProgressChanged(object s, DownloadProgress args)
		{
			if (args.WasCanceled || args.WasError) { return; }

			if (downloadProgressBar != null)
				downloadProgressBar.Progress = (int)(100 * args.PercentComplete);
			if (asset_detail_pdf_loading_progress_bar != null)
			{
				asset_detail_pdf_loading_progress_bar.Progress = (int)(100 * args.PercentComplete);
				// Only a document whose bar is visible, because the user tapped during a download
				// or extraction was running, opens on finish. A cancelled temporary download
				// suppresses the opening.
				if (args.IsFinished && asset_detail_pdf_loading_progress_bar.Visibility == ViewStates.Visible)
				{
					asset_detail_pdf_loading_progress_bar.Visibility = ViewStates.Gone;
					bool showPDF = true;
					if (tempDownloadTokenSource != null && tempDownloadTokenSource.IsCancellationRequested)
						showPDF = false;
					if (showPDF)
					{
						ShowPDF(ViewModel.Asset.LocalUrl);
					}
				}
			}
		}

		/// <summary>
		/// Sends an in-process broadcast carrying the interaction type and the asset's ID, title
		/// and types. Nothing is sent before the asset has loaded.
		/// </summary>
		private void sendAssetInteractionBroadcast(string intecationType)
		{
			if (ViewModel.Asset == null)
			{
				return;
			}

			var assetInteractionIntent = new Intent("com.Lorlatro.SurgeonApp.BROADCAST_ASSET_INTERACTION");
			assetInteractionIntent.PutExtra("com.Lorlatro.SurgeonApp.EXTRA_ASSET_INTERACTION_TYPE", intecationType);
			assetInteractionIntent.PutExtra("com.Lorlatro.SurgeonApp.EXTRA_ASSET_ID", ViewModel.Asset.Id);
			assetInteractionIntent.PutExtra("com.Lorlatro.SurgeonApp.EXTRA_ASSET_TITLE", ViewModel.Asset.Title);
			assetInteractionIntent.PutExtra("com.Lorlatro.SurgeonApp.EXTRA_ASSET_TYPE", ViewModel.Asset.AssetTypes);
			LocalBroadcastManager.GetInstance(this).SendBroadcast(assetInteractionIntent);
		}
	}
}
