/*
 * Row for one taxon group within a Taxa. It shows the group label rendered from markdown. On tap
 * it passes the group, its parent Taxa and ViewType.TaxonGroup to the navigation listener.
 */
using Android.Support.V7.Widget;
using Android.Views;
using Android.Widget;
using Lorlatro.Common.Helpers;
using Lorlatro.Common.Models;
using SurgeonApp.Droid.Helpers;
using SurgeonApp.Droid.Interfaces;

namespace SurgeonApp.Droid.ViewHolders
{
    public class TaxonGroupViewHolder : RecyclerView.ViewHolder, View.IOnClickListener
    {
        ITaxonGroupNavigationListener itemClicked;

        TextView title { get; set; }

        TaxonGroup taxonGroup { get; set; }

        Taxa taxa { get; set; }

        public TaxonGroupViewHolder(View view, ITaxonGroupNavigationListener listener) : base(view)
        {
            title = view.FindViewById<TextView>(Resource.Id.item_text_view);
            view.SetOnClickListener(this);
            itemClicked = listener;
        }

        /// <summary>
        /// Both values are kept so the click can pass the parent Taxa along with the group.
        /// </summary>
        public void BindItem(TaxonGroup taxonGroup, Taxa taxa)
        {
            this.taxonGroup = taxonGroup;
            this.taxa = taxa;
            title.TextFormatted = taxonGroup.Label.GetFormattedTextFromMarkdown();
        }

        #region IOnClickListener

        public void OnClick(View view)
        {
            // With no listener the tap does nothing.
            if (itemClicked != null)
            {
                itemClicked.OnTaxonGroupSelected(taxonGroup, taxa, ViewType.TaxonGroup);
            }
        }
        #endregion IOnClickListener
    }
}
