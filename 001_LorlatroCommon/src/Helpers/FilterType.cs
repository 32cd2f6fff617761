namespace Lorlatro.Common.Helpers
{
	public enum FilterType
	{
		/// <summary>
		/// Filter categories; the numbers are explicit, so keep them stable.
		/// </summary>
		Unknown = 0,

		AssetTypeAndLocales = 1, 

		Complete = 2, 

		Locales = 3, 

		MoreAssetTypes = 4,

		TaxaAndLocales = 5, 

		Taxa = 6,

		// The names the lists pass stand for the filter sets above that the repository loads:
		// collections filter by taxon, the What's New list by every kind, asset lists by asset
		// type and locale.
		Collection = Taxa,

		WhatsNewPopularAssetType = Complete,

		Alphabetical = AssetTypeAndLocales,

		DateFilter = AssetTypeAndLocales,

		DateRangeFilter = AssetTypeAndLocales,

		Downloads = 12,

		ML = 13,

		MultiSelect = AssetTypeAndLocales
	}
}
