/*
 * Join row of AssetPresenters linking an asset id to an integer presenter id, filled from JSON
 * through the assetid and presenterid names.
 */
using Newtonsoft.Json;
using SQLite;
using Lorlatro.Common.Models;
using Lorlatro.Common.Dtos;

namespace Lorlatro.Common.Databases.SurgeonApp.Dtos
{
	[TableAttribute("AssetPresenters")]
	public class AssetPresenter : BaseDto<int>
	{
		[JsonProperty("assetid")]
		public string AssetId { get; set; }

		[JsonProperty("presenterid")]
		public int PresenterId { get; set; }

		public override string RequestJSONString()
		{
			return "assetpresenters?";
		}

		public AssetPresenter()
		{ }
	}
}
