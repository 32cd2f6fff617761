/*
 * Join row of AssetTypeAssets linking an asset id to an asset type id, using the JSON names
 * assetid and assettypeid and the assettypeassets? request path.
 */
using Newtonsoft.Json;
using SQLite;
using Lorlatro.Common.Models;
using Lorlatro.Common.Dtos;

namespace Lorlatro.Common.Databases.SurgeonApp.Dtos
{
	[TableAttribute("AssetTypeAssets")]
	public class AssetTypeAsset : BaseDto<int>
	{
		[JsonProperty("assetid")]
		public string AssetId { get; set; }

		[JsonProperty("assettypeid")]
		public string AssetTypeId { get; set; }

		public override string RequestJSONString()
		{
			return "assettypeassets?";
		}

		public AssetTypeAsset()
		{ }
	}

}
