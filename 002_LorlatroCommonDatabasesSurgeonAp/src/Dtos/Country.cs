/*
 * Row of the Countries table holding a country id and name, read from JSON by the id and name
 * names and requested through countries?.
 */
using Newtonsoft.Json;
using SQLite;
using Lorlatro.Common.Models;
using Lorlatro.Common.Dtos;

namespace Lorlatro.Common.Databases.SurgeonApp.Dtos
{
	[TableAttribute("Countries")]
	public class Country : BaseDto<string>
	{
		[JsonProperty("id")]
		public string Id { get; set; }
		[JsonProperty("name")]
		public string Name { get; set; }

		public override string RequestJSONString()
		{ return "countries?"; }

		public Country()
		{

		}
	}
}
