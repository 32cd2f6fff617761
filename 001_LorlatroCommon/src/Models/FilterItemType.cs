/*
 * Base for filter rows stored in SQLite: an id, a title, an on flag and optional ordering columns,
 * plus an All flag that is not stored. Subclasses hide AllFiltersId with their own value, so the
 * id read depends on the class named in the call; for example, LocaleFilter.AllFiltersId differs
 * from FilterItemType.AllFiltersId.
 */
using SQLite;

namespace Lorlatro.Common.Models
{
	public abstract class FilterItemType
	{
		public static string AllFiltersId { get { return "LorlatroAllAssetTypes"; } }
		[Column("on")]
		public bool On { get; set; }
		[Column("id")]
		public string Id { get; set; }
		[Column("title")]
		public string Title { get; set; }
        [Column("filterorder")]
		public int? FilterOrder { get; set; }
		[Column("sortorder")]
		public int? SortOrder { get; set; }
		[Ignore]
		public bool All { get; set; }
	}
}
