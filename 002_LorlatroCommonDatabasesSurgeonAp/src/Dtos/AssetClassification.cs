/*
 * Links a taxon id to an asset id as a row of AssetClassifications; the JSON constructor reads
 * taxonid and assetid, and the request path selects exactly those two fields.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using SQLite;
using Lorlatro.Common.Models;
using Lorlatro.Common.Dtos;

namespace Lorlatro.Common.Databases.SurgeonApp.Dtos
{
	[TableAttribute("AssetClassifications")]
	public class AssetClassification : BaseDto<string>
	{
		[JsonProperty("taxonid")]
		public string TaxonId { get; set; }
		[JsonProperty("assetid")]
		public string AssetId { get; set; }

		public AssetClassification()
		{ }

		public AssetClassification(JObject json)
		{
			// Casting a missing or null token to string yields null, so absent keys leave the ids
			// null.
			TaxonId = (string)json["taxonid"];
			AssetId = (string)json["assetid"];
		}

		public override string RequestJSONString()
		{
			return "assetclassifications?select=taxonid,assetid&";
		}

	}
}
