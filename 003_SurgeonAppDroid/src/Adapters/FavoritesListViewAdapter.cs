/*
 * Supplies rows for a list view backed by a list of Collection objects. Count treats a null list
 * as empty. GetItem wraps each element's string form in a Java string, and GetItemId uses the
 * element's hash code. GetView inflates the favorite_item layout when no recycled view is given
 * and returns it; the only per-call change it makes is to the view's Id.
 */
using System.Collections.Generic;
using Android.Content;
using Android.Graphics;
using Android.Views;
using Android.Widget;
using SurgeonApp.Common.Constants;
using SurgeonApp.Common.Models;
using SurgeonApp.Droid.Interfaces;
using System;
using SurgeonApp.Droid.Views;
using Lorlatro.Common.Models;

namespace SurgeonApp.Droid.Adapters
{
    public class FavoritesListViewAdapter : BaseAdapter
    {
        List<Collection> items;

        /// <summary>
        /// Setting Items swaps the list reference without calling NotifyDataSetChanged.
        /// </summary>
        public List<Collection> Items
        {
            get { return items; }
            set { items = value; }
        }

        Context context;

        public override int Count
        {
            get
            {
                if (items == null)
                {
                    return 0;
                }

                return items.Count;
            }
        }

        public override Java.Lang.Object GetItem(int position)
        {
            return new Java.Lang.String(items[position].ToString());
        }

        public override long GetItemId(int position)
        {
            return items[position].GetHashCode();
        }

        public FavoritesListViewAdapter(Context context)
        {
            this.context = context;
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            if (convertView == null)
            {
                convertView = LayoutInflater.FromContext(this.context).Inflate(Resource.Layout.favorite_item, parent, false);
                // A newly inflated view starts its Id at 3 << 29, which is 1610612736; the
                // increment below makes it 1610612737 on its first return.
                convertView.Id = (3 << 29);
            }
            // Each call bumps the Id by one, recycled views included, so a view's Id changes every
            // time it is handed out.
            convertView.Id++;
            return convertView;
        }

        private void LoadProductImage(View mainView, ProgressBar progressView, ImageView imageView, AssetItem product)
        {
            // Reads the view's current Id into a local. Within the same call the method shows the
            // progress bar, clears the image to transparent, and hides the bar again.
            int current = mainView.Id;

            progressView.Visibility = ViewStates.Visible;

            imageView.SetImageResource(global::Android.Resource.Color.Transparent);

            progressView.Visibility = ViewStates.Invisible;
        }
    }
}
