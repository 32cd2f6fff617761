/*
 * Link row of collectionassets tying a collection id to an asset id; Collection's JSON constructor
 * builds these and leaves Dirty at zero.
 */
using Newtonsoft.Json;
using Lorlatro.Common.Models;
using SQLite;
using Lorlatro.Common.Dtos;

namespace Lorlatro.Common.Databases.SurgeonApp.Dtos
{
	[TableAttribute("collectionassets")]
	public class CollectionAsset : BaseDto<string>
	{
		[Column("collectionid")]
		public string CollectionId { get; set; }
		[Column("assetid")]
		public string AssetId { get; set; }
        public int Dirty { get; set; }

		public CollectionAsset()
		{
		}
	}
}
