/*
 * Turns selections on the search screen into navigation. A view-all or sales-resource selection
 * builds a GroupedAssetListFragment and pushes it onto the back stack, tagged with its Java class
 * name. A display feature instead starts the asset or collection detail activity, with "Search" as
 * the screen it came from.
 */
using System.Linq;
using Android.Content;
using Lorlatro.Common.Helpers;
using Lorlatro.Common.Models;
using SurgeonApp.Droid.Fragments;

namespace SurgeonApp.Droid.Activities
{
    /// <summary>
    /// The list and feature selections of the search screen, opened over the search results as the
    /// main screen opens them.
    /// </summary>
    public partial class SearchActivity
    {
        public void OnViewAllSelected(ViewType viewType, string assetType, string sectionName)
        {
            // The asset type is only a string here, so a bare AssetType that carries just that Id
            // is built for the fragment.
            var fragment = GroupedAssetListFragment.NewInstance(viewType, new AssetType { Id = assetType }, sectionName);
            ReplaceFragmentAddToBackStack(fragment, Java.Lang.Class.FromType(fragment.GetType()).Name);
        }

        public void OnSalesResourceSectionSelected(SalesResourceSectionItem section)
        {
            // The section's asset types are copied to an array, and the section itself and its
            // title go along with them.
            var fragment = GroupedAssetListFragment.NewInstance(ViewType.SalesTool, section.AssetTypes.ToArray(), section, section.Title);
            ReplaceFragmentAddToBackStack(fragment, Java.Lang.Class.FromType(fragment.GetType()).Name);
        }

        public void OnDisplayFeatureSelected(Feature feature)
        {
            // A feature whose FeatureItemType is neither Asset nor Collection matches no case, so
            // nothing opens.
            switch (feature.FeatureItemType)
            {
                case FeatureItemType.Asset:
                    StartActivity(AssetDetailActivity.GetStartIntent(this, feature.AssetId, feature.Position, "Search"));
                    break;
                case FeatureItemType.Collection:
                    StartActivity(CollectionDetailActivity.GetStartIntent(this, feature.CollectionId, "Search"));
                    break;
            }
        }
    }
}
