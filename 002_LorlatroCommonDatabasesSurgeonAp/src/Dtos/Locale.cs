/*
 * Row of the Locales table with an id, label and country id. Its request path selects exactly
 * these fields, and there is no JSON constructor.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using SQLite;
using Lorlatro.Common.Models;
using Lorlatro.Common.Dtos;

namespace Lorlatro.Common.Databases.SurgeonApp.Dtos
{
	[TableAttribute("Locales")]
	public class Locale : BaseDto<string>
	{
		public string Id { get; set; }
		public string Label { get; set; }
		public string CountryId { get; set; }

		public override string RequestJSONString()
		{
			// Selects only the id, label and countryid fields.
			return "locales?select=id,label,countryid&";
		}

		public Locale()
		{ }
	}
}
