/*
 * Shows the curated collections for the current view type as one titled group. The constructor
 * fixes the filter type to collections and starts with an empty list. RefreshData reuses a running
 * fetch, and results reach the view through Items and the busy and empty subjects.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Lorlatro.Common.Extensions;
using Lorlatro.Common.Helpers;
using Lorlatro.Common.Models;
using SurgeonApp.Common.Helpers;
using Lorlatro.Common.Interfaces;
using SurgeonApp.Common.Managers;

namespace SurgeonApp.Common.ViewModels
{
    public class CollectionGroupViewModel : BaseListViewModel<CollectionGroup>
    {
        public CollectionGroupViewModel(IDevice device) : base(device)
        {
            Items = new List<CollectionGroup>();
            SupportsFilter = true;
            FilterType = FilterType.Collection; 

          }

        #region IPageableListViewModel implementation
		Task refreshTask;

        public override Task RefreshData()
        {
            if (refreshTask?.IsCompleted ?? true)
            {
                refreshTask = refreshData();
            }
            return refreshTask;
        }


        async Task refreshData()
        {
            mIsBusySubject.OnNext(true);

                // No taxa or keywords narrow the request, and int.MaxValue is passed as the limit.
                var response = await AssetManager.Shared.GetCuratedCollectionsAsync(null, ViewType, null, null, int.MaxValue).ConfigureAwait(false);

                if (response.HasError|| response.ResponseObject == null)
                {
                    mIsBusySubject.OnNext(false);
                    mIsListEmptySubject.OnNext(true);
                    return;
                }
                List<CollectionGroup> items = new List<CollectionGroup>();

                // The whole response becomes a single group, so the count below equals the
                // response size. An empty response still yields one empty group in Items while the
                // list is reported empty.
                items.Add(new CollectionGroup { Items = response.ResponseObject, TotalCount = response.ResponseObject.Count(), Title = Device.GetString("COLLECTIONS") });

				var count = items.Sum(x => x.Items.Count);
                
				mIsListEmptySubject.OnNext(count == 0); 

                Items = items;
                mIsBusySubject.OnNext(false);
        }
        #endregion
    }
}
