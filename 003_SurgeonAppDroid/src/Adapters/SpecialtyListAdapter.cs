/*
 * Lists specialty Taxa in a RecyclerView, sorted by SortOrder when the adapter is constructed.
 * Each row inflates the row_taxa layout into a TaxaViewHolder that carries the base adapter's
 * click callback, and binding passes the Taxa at that position. The event handler hooks that the
 * base class requires do nothing here.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Support.V7.Widget;
using Android.Views;
using SurgeonApp.Common.Models;
using SurgeonApp.Droid.ViewHolders;
using Lorlatro.Common.Models;
using Lorlatro.Common.Helpers;

namespace SurgeonApp.Droid.Adapters
{
    public class SpecialtyListAdapter : BaseListAdapter<Taxa>
    {
        public SpecialtyListAdapter(
            List<Taxa> specialties,
            Action<Taxa, ActionType> specialtyClicked) : base(ViewType.Specialty, specialtyClicked)
        {
            // OrderBy is a stable sort, so specialties with equal SortOrder keep the caller's
            // order; the sorted copy is what gets passed on, leaving the caller's list untouched.
            this.SetItems(specialties.OrderBy(s => s.SortOrder).ToList(), false);
        }

        public override void AddEventHandlers()
        {

        }

        /// <summary>
        /// Binds the Taxa at this position from the base adapter's Items to the holder.
        /// </summary>
        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            (holder as TaxaViewHolder).BindItem(this.Items[position]);
        }

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            View view = LayoutInflater.From(parent.Context).Inflate(Resource.Layout.row_taxa, parent, false);

            return new TaxaViewHolder(view, this.itemClicked);
        }

        public override void RemoveEventHandlers()
        {

        }
    }
}
