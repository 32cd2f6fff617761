/*
 * Sets up the favorites list screen with a localized title and icon, and exposes load entry points
 * that do nothing while a load is busy.
 */
using System;
using System.Threading.Tasks;
using Lorlatro.Common.Interfaces;
using Lorlatro.Common.Helpers;
using Lorlatro.Common.Models;
using SurgeonApp.Common.Helpers;
using SurgeonApp.Common.Managers;
using SurgeonApp.Common.Constants;

namespace SurgeonApp.Common.ViewModels
{
	public class FavoritesViewModel : BaseListViewModel<AssetItem>
	{
		public FavoritesViewModel(IDevice device)
            : base(device)
        {
            Title = Device.GetString("FAVORITES");
			Icon = Icons.FavoritesIcon;

        }

		public RelayCommand<AssetItem> GoToAssetDetailCommand { get; set; }

		public async Task InitAsync()
		{
			await ExecuteLoadDataCommandAsync();
		}

		/// <summary>
		/// Returns at once while busy; otherwise it re-enables load-more before reloading.
		/// </summary>
		protected async Task ExecuteRefreshCommandAcync(bool loadMore)
		{
            if (IsBusy)
            {
                return;
            }

			CanLoadMore = true;


            await ExecuteLoadDataCommandAsync();
		}

		protected async Task ExecuteLoadDataCommandAsync()
		{
            if (IsBusy)
            {
                return;
            }

		}

        /// <summary>
        /// Returns an already completed task, so callers awaiting a refresh continue immediately.
        /// </summary>
        public override Task RefreshData()
        {
            return Task.FromResult(0);
        }
	}
}
