/*
 * Enumerates view-model kinds, mostly asset-list variants, plus collection views and an entry
 * named Shared.
 */
namespace SurgeonApp.Droid.Fragments
{
    enum ViewModelType
    {
        ViewAllAssetListViewModel,
        BrowseAssetListViewModel,
        ViewAllAssetsByFileTypeViewModel,
        ViewAllAssetsByAssetTypeViewModel,
        ViewAllAssetsByAssetTypesViewModel,
        TaxaAssetListViewModel,
        ViewCollections,
        ProcedureViewAllAssetsByAssetTypesViewModel,
        CollectionGroupViewModel,
        Shared,
    }
}
