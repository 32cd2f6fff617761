/*
 * Loads the "what's new" feature groups, up to NumberOfItemsToDisplay items, and relabels each
 * group's title from a year-month key to a display form. A refresh while one is running returns
 * the running task.
 */
using System.Linq;
using System.Threading.Tasks;
using Lorlatro.Common.Helpers;
using Lorlatro.Common.Interfaces;
using Lorlatro.Common.Models;
using SurgeonApp.Common.Managers;

namespace SurgeonApp.Common.ViewModels
{
	public class ViewAllWhatsNewViewModel : BaseListViewModel<FeatureGroup>
	{
		Task refreshTask;
		int numberToDisplay = 100;

		public ViewAllWhatsNewViewModel(IDevice device) : base(device)
		{
			NavigationTitle = Device.GetString("WHATS_NEW");
			SupportsFilter = true;
			FilterType = FilterType.WhatsNewPopularAssetType;
			ViewType = Lorlatro.Common.Helpers.ViewType.ViewAllWhatsNew;
		}

		public int NumberOfItemsToDisplay
		{
			get { return numberToDisplay; }
			set
			{
				// Zero is ignored and the previous count kept; the default is 100.
				if (value != 0 && value != numberToDisplay)
				{
					numberToDisplay = value;
				}
			}
		}

		public override Task RefreshData()
		{
			if (refreshTask?.IsCompleted ?? true)
				refreshTask = _refreshData();

			return refreshTask;
		}

		async Task _refreshData()
		{
			mIsBusySubject.OnNext(true);

			// Passes the what's-new view type directly rather than the ViewType property.
			var response = await AssetManager.Shared.GetAllWhatsNewAsync(NumberOfItemsToDisplay, ViewType.ViewAllWhatsNew, true, null).ConfigureAwait(false);
			if (response.HasError || response.ResponseObject == null)
			{
				mIsBusySubject.OnNext(false);
				mIsListEmptySubject.OnNext(true);
			}
			else
			{
				var r = response.ResponseObject;
				foreach (var item in r)
					item.Title = System.DateTime.ParseExact(item.Title, "yyyy-M", System.Globalization.CultureInfo.InvariantCulture).ToString("Y");
				var pendingBubbleShowCount = r.Sum(x => x.Items.Count);
				mIsListEmptySubject.OnNext(pendingBubbleShowCount == 0);
				this.Items = r;
				mIsBusySubject.OnNext(false);
			}
		}
	}
}
