/*
 * Loads downloaded assets for the downloads screen and publishes them through the base list view
 * model's busy, empty and items subjects. RefreshData reuses any load already in flight.
 * refreshData raises busy and queries the shared asset manager, then publishes either an empty
 * state on error or the downloaded items.
 */
using System;
using System.Threading.Tasks;
using System.Reactive.Subjects;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using Lorlatro.Common.Interfaces;
using Lorlatro.Common.Helpers;
using Lorlatro.Common.Models;
using SurgeonApp.Common.Interfaces;
using SurgeonApp.Common.Constants;
using SurgeonApp.Common.Managers;

namespace SurgeonApp.Common.ViewModels
{
    public class DownloadsViewModel : BaseListViewModel<AssetItem>
    {
        private readonly IAssetManager assetManager;

        public override string NavigationTitle => Device.GetString("DOWNLOADS");


		public IObservable<List<AssetItem>> filteredItemsObservable()
		{
			return this.filteredItemsSubject.AsObservable();
		}
		/// <summary>
		/// Starts with an empty list rather than null, so the first value a subscriber receives is
		/// never null.
		/// </summary>
		protected BehaviorSubject<List<AssetItem>> filteredItemsSubject { get; private set; } = new BehaviorSubject<List<AssetItem>>(new List<AssetItem>());

		protected BehaviorSubject<string> NoResultsSubject = new BehaviorSubject<string>("");
		public IObservable<string> NoResultsObservable()
		{
			return NoResultsSubject.AsObservable();
		}
		public override string NoResultsText
		{
			get
			{
				return Device.GetString("NO_DOWNLOADS");
			}
		}

		public readonly string SelectedItemProperty = "SelectedDownloadedAsset";

        private Task refreshTask;

	 	public DownloadsViewModel(IDevice device)
            : base(device)
        {
            assetManager = AssetManager.Shared;
            Icon = Icons.DownloadIcon;
        }

		public bool CanRefreshData
		{
			get
			{
                return true;
            }
		}

        /// <summary>
        /// Returns the running refresh task while one is in progress; a null or completed task
        /// starts a new load.
        /// </summary>
        public override Task RefreshData()
        {
            if (refreshTask?.IsCompleted ?? true)
            {
                refreshTask = refreshData();
            }
            return refreshTask;
           
        }
		private async Task refreshData()
        {
            mIsBusySubject.OnNext(true);

            // The asset manager is captured once in the constructor from AssetManager.Shared.
            var downloadsResponse = await assetManager.GetAllDownloadsAsync(100).ConfigureAwait(false);
            // An error or a null payload clears busy and flags the list empty, but leaves the
            // previously published items untouched.
            if (downloadsResponse.HasError || downloadsResponse.ResponseObject == null)
            {
                mIsBusySubject.OnNext(false);
                mIsListEmptySubject.OnNext(true);
                return;
            }

            var downloads = downloadsResponse.ResponseObject;
            // The empty flag is pushed before the items, so subscribers see it first.
            mIsListEmptySubject.OnNext(downloads.Count() == 0);

            mItemsSubject.OnNext(downloads);

            mIsBusySubject.OnNext(false);
        }

		public IObservable<AssetItem> filterResults(string searchQuery)
		{
			return (new List<AssetItem>()).ToObservable();
		}
	}
}
