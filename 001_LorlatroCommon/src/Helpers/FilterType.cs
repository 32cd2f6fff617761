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

		Collection = 7,

		WhatsNewPopularAssetType = 8,

		Alphabetical = 9,

		DateFilter = 10,

		DateRangeFilter = 11,

		Downloads = 12,

		ML = 13,

		MultiSelect = 14
	}
}
