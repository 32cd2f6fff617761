/*
 * Shows one recent search as a text line with an optional delete button and icon, and reports taps
 * on the row or on the delete button through one callback.
 */
namespace SurgeonApp.Droid.ViewHolders
{
    using System;
    using global::Android.Support.V7.Widget;
    using global::Android.Text;
    using global::Android.Views;
    using global::Android.Widget;
    using Lorlatro.Common.Helpers;
    using Lorlatro.Common.Models;

    public class SearchViewHolder : RecyclerView.ViewHolder
    {
        private RecentSearch recentSearch;

        public SearchViewHolder(View itemView, Action<RecentSearch, ActionType> clickListener)
            : base(itemView)
        {
            line1 = itemView.FindViewById<TextView>(Resource.Id.list_item_line1);
            delete = itemView.FindViewById<ImageView>(Resource.Id.delete_image);
            icon = itemView.FindViewById<ImageView>(Resource.Id.icon);

            // Both handlers read recentSearch at tap time, so they report the search currently
            // bound, not the one present at construction.
            itemView.Click += (sender, e) => clickListener(this.recentSearch, ActionType.Clicked);
            // Deleted marks a delete request, so the caller can tell it apart from a plain
            // selection.
            this.delete.Click += (sender, e) => clickListener(this.recentSearch, ActionType.Deleted);
        }

        private TextView line1 { get; set; }

        private ImageView delete { get; set; }

        private ImageView icon { get; set; }

        public void Bind(RecentSearch model, bool canDelete, bool hasIcon)
        {
            this.recentSearch = model;
            line1.Text = this.recentSearch.Text1;
            // Gone rather than Invisible, so a hidden delete button or icon takes no space in the
            // row.
            this.delete.Visibility = canDelete ? ViewStates.Visible : ViewStates.Gone;
            this.icon.Visibility = hasIcon ? ViewStates.Visible : ViewStates.Gone;
        }
    }
}
