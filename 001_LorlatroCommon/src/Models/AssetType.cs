/*
 * An asset list item with a parent id and an optional sort order, both stored as columns.
 */
using SQLite;

namespace Lorlatro.Common.Models
{
    public class AssetType : AssetListItem
    {
        [Column("parent")]
		public string ParentId{ get; set; }

		[Column("sortorder")]
		public int? SortOrder{ get; set; }
    }
}
