/*
 * Presenter row keyed by an integer id. It is filled from JSON either by property names or by the
 * JObject constructor, and ToString formats it for display.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using SQLite;
using Lorlatro.Common.Models;
using Lorlatro.Common.Dtos;

namespace Lorlatro.Common.Databases.SurgeonApp.Dtos
{
	[TableAttribute("Presenters")]
	public class Presenter : BaseDto<int>
	{
		[JsonProperty("id")] 
		public int Id { get; set; }

		[JsonProperty("firstname")]
		public string FirstName { get; set; }

		[JsonProperty("lastname")]
		public string LastName { get; set; }

		[JsonProperty("suffix")]
		public string Suffix { get; set; }

		[JsonProperty("prefix")]
		public string Prefix { get; set; }

		public Presenter()
		{ }

		public Presenter(JObject json)
		{
			// Unlike the string casts below, which yield null, the int cast throws when id is
			// missing or null.
			Id = (int)json["id"];
			FirstName = (string)json["firstname"];
			LastName = (string)json["lastname"];
			Suffix = (string)json["suffix"];
			Prefix = (string)json["prefix"];
		}

		public override string ToString()
		{
			// Puts Prefix first, so parts P, F, L, S give "P F L S"; null parts leave extra
			// spaces.
			return string.Format("{3} {0} {1} {2}",
				FirstName,
				LastName,
				Suffix,
				Prefix);
		}

		public override string RequestJSONString()
		{
			return "presenters?select=id,firstname,lastname,suffix,prefix&";
		}

	}
}
