/*
 * Callbacks for opening one collection, or all collections in a given view type.
 */
using Lorlatro.Common.Helpers;
using Lorlatro.Common.Models;

namespace SurgeonApp.Droid.Interfaces
{
    public interface IOnCollectionSelectedListener
    {
        void OnDisplayCollectionSelected(Collection collection);

        void OnViewAllCollectionsSelected(ViewType viewType);
    }
}
