/*
 * Asset type filter rows kept in the AssetTypeFilters table, with their own all-filters id.
 */
using SQLite;

namespace Lorlatro.Common.Models
{
    [Table("AssetTypeFilters")]
    public class AssetTypeFilter : FilterItemType
    {
        new public static string AllFiltersId
        {
            get { return "LorlatroAllAssetTypes"; }
        }
    }
}
