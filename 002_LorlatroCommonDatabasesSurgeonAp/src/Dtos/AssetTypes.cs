using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using SQLite;
using Lorlatro.Common.Models;
using Lorlatro.Common.Dtos;

namespace Lorlatro.Common.Databases.SurgeonApp.Dtos
{
	[TableAttribute("AssetTypess")]
	public class AssetTypes : BaseDto<string>
	{

		public string Id { get; set; }

		public string Parent { get; set; }

		public string Description { get; set; }


		public string Title { get; set; }

		public int? SortOrder { get; set; }

		public int? FilterOrder { get; set; }



		/// <summary>
		/// Both order values are left null when the key is missing or null, as the properties are
		/// nullable.
		/// </summary>
		public AssetTypes(JObject json)
		{
			Id = (string)json["id"];
			Parent = (string)json["parent"];
			Description = (string)json["description"];
			Title = (string)json["title"];
			SortOrder = (int?)json["sortorder"];
			FilterOrder = (int?)json["filterorder"];

		}

	}

}
