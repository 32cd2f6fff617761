/*
 * List row that shows a Taxa's title rendered from markdown and passes the bound Taxa to a
 * callback when the row is tapped.
 */
using System;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Widget;
using Lorlatro.Common.Helpers;
using Lorlatro.Common.Models;
using SurgeonApp.Droid.Helpers;

namespace SurgeonApp.Droid.ViewHolders
{
    public class TaxaViewHolder : RecyclerView.ViewHolder, View.IOnClickListener
    {
        Action<Taxa, ActionType> specialtyClicked;
        TextView title { get; set; }

        private Taxa taxa;

        public TaxaViewHolder(View view, Action<Taxa, ActionType> listener) : base(view)
        {
            title = view.FindViewById<TextView>(Resource.Id.item_text_view);
            view.SetOnClickListener(this);
            specialtyClicked = listener;
        }

        public void BindItem(Taxa taxa)
        {
            this.taxa = taxa;
            title.TextFormatted = taxa.Title.GetFormattedTextFromMarkdown();
        }
        #region IOnClickListener
        public void OnClick(View v)
        {
            // Before BindItem is called, taxa is null and the callback receives null.
            specialtyClicked?.Invoke(taxa, ActionType.Clicked);
        }
        #endregion
    }
}
