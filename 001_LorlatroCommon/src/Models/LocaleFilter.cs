/*
 * Locale filter rows kept in the LocaleFilters table, with their own all-filters id.
 */
using SQLite;

namespace Lorlatro.Common.Models
{
	[Table("LocaleFilters")]
	public class LocaleFilter : FilterItemType
	{
		new public static string AllFiltersId { get { return "LorlatroAllLocaleFilterId"; } }
	}
}
