/*
 * Combines asset, collection and feature selection callbacks with handlers for a view-all list and
 * a sales resource section.
 */
using Lorlatro.Common.Helpers;
using Lorlatro.Common.Models;


namespace SurgeonApp.Droid.Interfaces
{
    public interface IAssetListNavigationListener: IOnAssetSelectedListener, IOnCollectionSelectedListener, IOnFeatureSelectedListener
    {
        void OnViewAllSelected(ViewType viewType, string assetType, string sectionName);

        void OnSalesResourceSectionSelected(SalesResourceSectionItem section);
    }
}
