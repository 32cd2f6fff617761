/*
 * Maps a feature-list layout resource to the view holder class that binds it, passing the shared
 * click callback through.
 */
using System;
using Android.Support.V7.Widget;
using Android.Views;
using Lorlatro.Common.Helpers;
using Lorlatro.Common.Models;
using SurgeonApp.Common.Models;

namespace SurgeonApp.Droid.ViewHolders
{
    public static class ViewHolderFactory
    {
        public static RecyclerView.ViewHolder GetFeatureViewHolder(int layout, View view, Action<Feature, ActionType> clickListener)
        {
            switch (layout)
            {
                // The research layouts and the Discover feature rows share one holder type.
                case Resource.Layout.featurelist_research:
                case Resource.Layout.featurelist_research_tall:
                case Resource.Layout.list_item_feature_view:
                case Resource.Layout.list_item_wpsata_feature_view:
                    return new FeatureViewHolder(view, clickListener);

                case Resource.Layout.featurelist_newsitem:
                case Resource.Layout.list_item_sos_feature_view:
                    return new SosResearchViewHolder(view, clickListener);

                default:
                    // Any layout not listed here throws NotSupportedException, so a new feature
                    // layout must be added to one of these cases.
                    throw new NotSupportedException();
            }
        }
    }
}
