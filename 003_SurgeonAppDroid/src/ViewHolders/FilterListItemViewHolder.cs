/*
 * Shows one filter as a checkbox row, keeps the filter's On flag in step with the box and reports
 * each change to the callback. A filter marked All cannot be switched off from this row.
 */
namespace SurgeonApp.Droid.ViewHolders
{
    using System;
    using global::Android.Support.V7.Widget;
    using global::Android.Text;
    using global::Android.Views;
    using global::Android.Widget;
    using Lorlatro.Common.Models;

    public class FilterListItemViewHolder<T> : RecyclerView.ViewHolder, View.IOnClickListener
        where T : FilterItemType
    {
        private readonly Action<T> clicked;

        private T filter;

        public FilterListItemViewHolder(View itemView, Action<T> clicked)
            : base(itemView)
        {
            this.checkBox = itemView.FindViewById<CheckBox>(Resource.Id.checkbox);
            this.textView = itemView.FindViewById<TextView>(Resource.Id.text);
            // The row and the checkbox share one handler, and OnClick tells them apart by the view
            // it receives.
            itemView.SetOnClickListener(this);
            this.checkBox.SetOnClickListener(this);
            this.clicked = clicked;
        }

        private CheckBox checkBox { get; set; }

        private TextView textView { get; set; }

        public T Filter
        {
            get { return this.filter; }

            set
            {
                this.filter = value;
                this.textView.Text = this.filter.Title;
                this.checkBox.Checked = this.filter.On;
            }
        }

        public void OnClick(View view)
        {
            // A tap on the checkbox has already toggled it, so only taps on the row toggle it by
            // hand.
            if (!(view is CheckBox))
            {
                this.checkBox.Checked = !this.checkBox.Checked;
            }

            // Unchecking an All filter is undone and returns early, leaving On unchanged and the
            // callback uncalled.
            if (this.filter.All && !this.checkBox.Checked)
            {
                this.checkBox.Checked = true;
                return;
            }
            else
            {
                this.filter.On = this.checkBox.Checked;
            }

            this.clicked?.Invoke(this.filter);
        }
    }
}
