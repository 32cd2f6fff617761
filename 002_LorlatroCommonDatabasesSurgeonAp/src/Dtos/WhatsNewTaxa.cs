/*
 * Row of WhatsNewTaxa linking an integer whats-new id to a taxon id. Its request path is the bare
 * features path, without the select list that Feature uses.
 */
using Newtonsoft.Json;
using SQLite;
using Lorlatro.Common.Models;
using Lorlatro.Common.Dtos;

namespace Lorlatro.Common.Databases.SurgeonApp.Dtos
{
	[TableAttribute("WhatsNewTaxa")]
	public class WhatsNewTaxa : BaseDto<int>
	{
		[JsonProperty("whatsnewid")]
		public int WhatsNewId { get; set; }

		[JsonProperty("taxonid")]
		public string TaxonId { get; set; }

		public override string RequestJSONString()
		{
			return "features";
		}

		public WhatsNewTaxa()
		{ }
	}

}
