/*
 * Row of TaxaFilters pairing a taxa id, read from the JSON key taxaid, with an integer view type.
 */
using Newtonsoft.Json;
using SQLite;
using Lorlatro.Common.Dtos;

namespace Lorlatro.Common.Databases.SurgeonApp.Dtos
{
	[TableAttribute("TaxaFilters")]
	public class TaxaFilter
		: BaseDto<string>
	{
		[JsonProperty("taxaid")]
		public string TaxaId { get; set; }
		public int ViewType { get; set; }

		public TaxaFilter()
		{ }
	}
}
