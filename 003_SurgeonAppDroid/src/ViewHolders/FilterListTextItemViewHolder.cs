/*
 * Shows a filter entry's text and optional sub-text, and reports taps to a callback. Setting
 * FilterListTextItem refreshes both views. A blank sub-text hides its view and centers the main
 * text vertically.
 */
using Android.Support.V7.Widget;
using Android.Widget;
using Android.Views;
using System;
using SurgeonApp.Droid.Helpers;
using Lorlatro.Common.Helpers;

namespace SurgeonApp.Droid.ViewHolders
{
    public class FilterListTextItemViewHolder : RecyclerView.ViewHolder
    {
        private FilterListTextItem filterListTextItem;
        private TextView textView { get; set; }
        private TextView subTextView { get; set; }

        public FilterListTextItem FilterListTextItem
        {
            get => filterListTextItem;
            set
            {
                filterListTextItem = value;
                // Assigning null throws here, because Text is read without a check.
                textView.Text = filterListTextItem.Text;
                subTextView.Text = filterListTextItem.SubText;

                // Tested after assignment, so a null or whitespace-only SubText both count as
                // blank.
                if (string.IsNullOrWhiteSpace(subTextView.Text)) {
                    textView.Gravity = GravityFlags.CenterVertical;
                    subTextView.Visibility = ViewStates.Gone;
                }
                else
                {
                    textView.Gravity = GravityFlags.NoGravity;
                    subTextView.Visibility = ViewStates.Visible;
                }
            }
        }

        public FilterListTextItemViewHolder(View itemView, Action<FilterListTextItem,ActionType> clickListener) : base(itemView)
        {
            textView = itemView.FindViewById<TextView>(Resource.Id.filter_text_item_text_view);
            subTextView = itemView.FindViewById<TextView>(Resource.Id.filter_text_item_subtext_view);

            // The handler reads the field at tap time, so it reports the item assigned last, or
            // null before any assignment.
            itemView.Click += (sender, e) => clickListener(filterListTextItem, ActionType.Clicked);
        }
    }
}
