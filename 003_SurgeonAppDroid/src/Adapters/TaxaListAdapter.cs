/*
 * Lists Taxa in a RecyclerView in the order given, using the row_taxa layout and a TaxaViewHolder
 * for every row. Clicks reach the itemClicked callback held by the base list adapter, which is set
 * up with ViewType.Specialty. The add and remove event handler hooks are empty.
 */
using System;
using System.Collections.Generic;
using Android.Support.V7.Widget;
using Android.Views;
using SurgeonApp.Droid.ViewHolders;
using SurgeonApp.Common.Models;
using Lorlatro.Common.Models;
using Lorlatro.Common.Helpers;


namespace SurgeonApp.Droid.Adapters
{
    public class TaxaListAdapter : BaseListAdapter<Taxa>
    {
        public TaxaListAdapter(
            List<Taxa> taxas,
            Action<Taxa, ActionType> itemClicked) : base(ViewType.Specialty, itemClicked)
        {
            // No sorting happens here; the list goes to the base SetItems as given, with false as
            // its second argument.
            this.SetItems(taxas, false);
        }

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            View view = LayoutInflater.From(parent.Context).Inflate(Resource.Layout.row_taxa, parent, false);
            
            return new TaxaViewHolder(view, this.itemClicked);
        }

        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            (holder as TaxaViewHolder).BindItem(this.Items[position]);
        }


        public override void AddEventHandlers()
        {
            
        }

        public override void RemoveEventHandlers()
        {

        }
    }
}
