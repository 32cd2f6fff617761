/*
 * Loads up to ten related assets for one asset and publishes the busy state, the item list and an
 * emptiness flag through replaying subjects that views subscribe to. RefreshRelatedAssets shares
 * one in-flight task, so overlapping calls don't start parallel fetches. While the handlers are
 * attached, asset download status notifications from NotificationManager are re-raised through
 * OnAssetDownloadStatusChanged.
 */
using System;
using System.Collections.Generic;
using Lorlatro.Common.Helpers;
using Lorlatro.Common.Interfaces;
using Lorlatro.Common.Models;
using Lorlatro.Common.Extensions;
using SurgeonApp.Common.Constants;
using SurgeonApp.Common.Helpers;
using SurgeonApp.Common.Interfaces;
using SurgeonApp.Common.Managers;
using System.Reactive.Subjects;
using System.Reactive.Linq;
using System.Threading.Tasks;

namespace SurgeonApp.Common.ViewModels
{
	public class AssetDetailViewModel : BaseAssetViewModel
	{
		#region Events

		/// <summary>
		/// Raised with a null sender, so subscribers get only the event args.
		/// </summary>
		public EventHandler<ResourceStatusChangedEventArgs> OnAssetDownloadStatusChanged;

		#endregion

		#region Properties

		public bool IsSosItem { get; set; }

		#endregion

		#region Privates

		private RelayCommand gotoSOSCommand;
		
		#endregion

		#region Observables and Protected Subjects

		public IObservable<bool> IsListEmptyObservable()
		{
			return mIsListEmptySubject.AsObservable();
		}
		/// <summary>
		/// Starts false, so a subscriber sees "not empty" until the first refresh finishes.
		/// </summary>
		protected BehaviorSubject<bool> mIsListEmptySubject = new BehaviorSubject<bool>(false);

		public IObservable<IList<AssetItem>> ItemsObservable()
		{
			return mItemsSubject.AsObservable();
		}
		/// <summary>
		/// Starts null, so subscribers get null until the first successful refresh.
		/// </summary>
		protected BehaviorSubject<IList<AssetItem>> mItemsSubject { get; private set; } = new BehaviorSubject<IList<AssetItem>>(null);
		#endregion

		#region Commands/Tasks

		public RelayCommand GoToSOSCommand
		{
			get
			{
				return gotoSOSCommand ?? (gotoSOSCommand = new RelayCommand(
					() =>
					{
						string url = $"{Device.GetString("SOSDomain")}";

						Device.Browse(url);
					}));
			}
		}

		Task refreshRelatedAssetsTask;
		public Task RefreshRelatedAssets(string assetId)
		{
			// A null field (the first call) or a finished task starts a new fetch. Otherwise the
			// pending task is returned and the new assetId is ignored: calling with "A" and then
			// "B" before A finishes yields A's task.
			if(refreshRelatedAssetsTask?.IsCompleted ?? true)
			{
				refreshRelatedAssetsTask = _RefreshRelatedAssets(assetId);
			}
			return refreshRelatedAssetsTask;
		}

		private async Task _RefreshRelatedAssets(string assetId)
		{
			mIsBusySubject.OnNext(true);

			// ConfigureAwait(false) means the subjects below may emit off the UI thread, so
			// subscribers must marshal themselves.
			var result = await AssetManager.Shared.GetRelatedAssetsAsync(assetId,
			                                                             "en",
			                                                             count: 10,
			                                                             viewType: ViewType
			                                                            ).ConfigureAwait(false);
			// On failure the item list keeps its previous value; only the busy and empty flags
			// change.
			if (result.HasError || result.ResponseObject == null) 
			{
				mIsBusySubject.OnNext(false);
				mIsListEmptySubject.OnNext(true);
				return;
			}

			var assets = result.ResponseObject as List<AssetItem>;
			mIsListEmptySubject.OnNext(assets.Count == 0);

			mItemsSubject.OnNext(assets?? new List<AssetItem>());

			mIsBusySubject.OnNext(false);
		}

		#endregion

		#region VM Construct
		public AssetDetailViewModel(IDevice device)
			: base(device)
		{
			ViewType = ViewType.Mobile;
		}
		#endregion

		#region Base class overrides
		public override void AddEventHandlers()
		{
			base.AddEventHandlers();

			// This override runs during the base constructor, before ViewType is set here.
			NotificationManager.Shared.AssetDownloadStatusChanged += localEventHandler;
		}

		public override void RemoveEventHandlers()
		{
			base.RemoveEventHandlers();
			NotificationManager.Shared.AssetDownloadStatusChanged -= localEventHandler;
		}

		void localEventHandler(object sender, ResourceStatusChangedEventArgs e)
		{
			OnAssetDownloadStatusChanged?.Invoke(null, e);
		}
		#endregion
	}
}
