/*
 * Shows a fixed list of taxon groups in a RecyclerView, every row using the row_taxa layout with a
 * TaxonGroupViewHolder. Each bound row receives its TaxonGroup together with the single Taxa
 * supplied at construction. The navigation listener is given to every holder, so row selections
 * are reported through it. The list is held by reference and no method replaces it.
 */
using System.Collections.Generic;
using Android.Support.V7.Widget;
using Android.Views;
using SurgeonApp.Common.Models;
using Android.Content;
using Android.Widget;
using SurgeonApp.Droid.ViewHolders;
using SurgeonApp.Droid.Interfaces;
using Lorlatro.Common.Models;

namespace SurgeonApp.Droid.Adapters
{  
	public class TaxonGroupListAdapter : RecyclerView.Adapter
	{
		/// <summary>
		/// The caller's list is kept by reference, not copied.
		/// </summary>
		private List<TaxonGroup> taxonGroups { get; set; }
		private Taxa taxa { get; set; }
		ITaxonGroupNavigationListener itemClicked;

		public TaxonGroupListAdapter(List<TaxonGroup> taxonGroups, Taxa taxa, ITaxonGroupNavigationListener itemClicked){
			this.taxonGroups = taxonGroups;
			this.taxa = taxa;
            this.itemClicked = itemClicked;
		}

		public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
		{
			View view = LayoutInflater.From(parent.Context).Inflate(Resource.Layout.row_taxa, parent, false);
			
			return new TaxonGroupViewHolder(view, this.itemClicked);
		}

		public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
		{
			(holder as TaxonGroupViewHolder).BindItem(this.taxonGroups[position], this.taxa);
		}

		public override int ItemCount
		{
			get
			{
				// A null list is shown as zero rows.
				if (taxonGroups == null){
					return 0;
				}
				
				return taxonGroups.Count;
			}
		}
	}
}
