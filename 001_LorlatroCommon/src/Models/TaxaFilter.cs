/*
 * Taxon filter rows kept in the TaxaFilters table, with their own all-filters id.
 */
using SQLite;

namespace Lorlatro.Common.Models
{
	[Table("TaxaFilters")]
	public class TaxaFilter : FilterItemType
	{
		new public static string AllFiltersId { get { return "LorlatroAllTaxas"; } }
	}
}
