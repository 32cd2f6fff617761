/*
 * Extends ResourceItem with a list view type that SQLite does not store.
 */
using SQLite;

namespace Lorlatro.Common.Models
{
    public class AssetListItem : ResourceItem
    {
        [Ignore]
        public AssetListViewType ListViewType { get; set; }
    }
}
