/*
 * Links a collection entry, by its numeric id, to an asset id and its website URL.
 */
namespace Lorlatro.Common.Models
{
    public class CollectionAsset
    {
        public int Id { get; set; }
		public string AssetId { get; set; }
		public string WebsiteUrl { get; set; }
    }
}
