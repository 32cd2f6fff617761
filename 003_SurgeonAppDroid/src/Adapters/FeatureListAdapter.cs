/*
 * Adapter for a flat list of Feature rows with no download-event handling. The row layout is
 * either a caller-supplied resource, whose holder type ViewHolderFactory chooses, or the default
 * feature row with FeatureViewHolder. Binding goes through IBindable<Feature>.
 */
using System;
using Android.Runtime;
using Android.Support.V7.Widget;
using Android.Views;
using SurgeonApp.Droid.ViewHolders;
using Lorlatro.Common.Models;
using Lorlatro.Common.Helpers;
using SurgeonApp.Droid.Interfaces;
using System.Linq;

namespace SurgeonApp.Droid.Adapters
{
	public class FeatureListAdapter : BaseListAdapter<Feature>, ITag
	{
		int _layoutResource;
        /// <summary>
        /// ITag Implementation
        /// </summary>
		public string TAG => "FeatureListAdapter";
		public string AnalyticsKey => "";

		public FeatureListAdapter(Action<Feature, ActionType> itemClick, int layoutResource = 0)
            : base(ViewType.ViewFeature, itemClick)
        {
			_layoutResource = layoutResource;
        }

        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            var item = Items.ElementAt(position);
            // Every holder made by OnCreateViewHolder must implement IBindable<Feature>; otherwise
            // the cast gives null and the Bind call throws.
            var assetItemViewHolder = holder as IBindable<Feature>;

            assetItemViewHolder.Bind(item);
        }

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
			RecyclerView.ViewHolder viewHolder;

			// A non-zero layout resource replaces the default row and also decides the holder
			// type.
			if (_layoutResource != 0)
			{
                var layout = LayoutInflater.From(parent.Context).Inflate(_layoutResource, parent, false);
				viewHolder = ViewHolderFactory.GetFeatureViewHolder(_layoutResource, layout, itemClicked);
			}
			else
			{
				viewHolder = new FeatureViewHolder(LayoutInflater.From(parent.Context).Inflate(Resource.Layout.activity_feature_list_row, parent, false), itemClicked);
			}

            return viewHolder;
        }

        public override int ItemCount => Items.Count();

        /// <summary>
        /// Both handler methods are empty, so this adapter subscribes to no events.
        /// </summary>
        public override void AddEventHandlers()
    	{
    	}
    	
    	public override void RemoveEventHandlers()
    	{
    	}
    }
}
