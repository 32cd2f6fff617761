/*
 * Callbacks for choosing a taxon, single-select by default, or an asset group with taxon and
 * keywords.
 */
using Lorlatro.Common.Helpers;
using Lorlatro.Common.Models;

namespace SurgeonApp.Droid.Interfaces
{
    public interface IBrowseTaxonListener
    {
        void OnTaxaSelected(Taxa taxa, ViewType viewType = ViewType.TaxaSingleSelect);
        void OnAssetGroupSelected(AssetGroup assetGroup, Taxa taxa, string keywords, ViewType viewType);
    }
}
