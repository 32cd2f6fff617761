/*
 * Backs a view pager in which each page is one TaxonGroupSet. Each set becomes a
 * TaxonGroupPageFragment showing that set's taxon groups for a single Taxa. The page count and
 * titles come from the same list, and a null list means no pages. The adapter also implements
 * ITaxonGroupNavigationListener and forwards selections to the listener given at construction,
 * when there is one.
 */
using System;
using Android.Support.V4.App;
using SurgeonApp.Common.Models;
using System.Collections.Generic;
using SurgeonApp.Droid.Fragments;
using SurgeonApp.Droid.Interfaces;
using Lorlatro.Common.Models;
using Lorlatro.Common.Helpers;

namespace SurgeonApp.Droid.Adapters
{
    public class TaxonGroupsPagerAdapter : FragmentStatePagerAdapter, ITaxonGroupNavigationListener
    {
        Taxa taxa { get; set; }
        List<TaxonGroupSet> taxonGroupSets { get; set; }
        ITaxonGroupNavigationListener itemClicked;
        string fragmentTitle { get; set; }

        public TaxonGroupsPagerAdapter(FragmentManager fragmentManager, string fragmentTitle, List<TaxonGroupSet> taxonGroupSets, Taxa taxa,  ITaxonGroupNavigationListener itemClicked)
            :base(fragmentManager)
        {
            this.itemClicked = itemClicked;
            this.taxonGroupSets = taxonGroupSets;
            this.fragmentTitle = fragmentTitle;
			this.taxa = taxa;
        }

        public override int Count
        {
            get
            {
                if (taxonGroupSets == null){
                    return 0;
                }
                return taxonGroupSets.Count;
            }
        }

        public override Fragment GetItem(int position)
        {
            // Creates a new fragment from the shared title, this set's groups and the Taxa each
            // time the pager asks for this position.
            var taxonGroupSet = taxonGroupSets[position];
            return TaxonGroupPageFragment.NewInstance(fragmentTitle, taxonGroupSet.TaxonGroups, this.taxa);
        }

        public override Java.Lang.ICharSequence GetPageTitleFormatted(int position)
        {
            // The tab text is the set's Title wrapped in a Java string.
            return new Java.Lang.String(taxonGroupSets[position].Title);
        }

        public void OnTaxonGroupSelected(TaxonGroup taxonGroup, Taxa specialty, ViewType viewType = ViewType.ListOnly)
        {
            // With a null listener the selection is dropped; viewType defaults to ListOnly when
            // the caller gives none.
            if(itemClicked != null){
                itemClicked.OnTaxonGroupSelected(taxonGroup, specialty, viewType);
            }
        }
    }
}
