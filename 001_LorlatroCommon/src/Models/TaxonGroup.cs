/*
 * A taxon group row in the TaxonGroups table, with a request path that selects id and label.
 * TaxonGroupSet pairs a title with a list of groups.
 */
using Lorlatro.Common.Dtos;
using Newtonsoft.Json;
using SQLite;
using System.Collections.Generic;

namespace Lorlatro.Common.Models
{
	[Table("TaxonGroups")]
	public class TaxonGroup : BaseDto<string>
	{
		[JsonProperty("id")]
		[Column("id")]
		public string Id { get; set; }
		[Column("label")]
		public string Label { get; set; }

		public override string RequestJSONString()
		{
			return "taxongroups?select=id,label&";
		}
	}

	public class TaxonGroupSet
	{
		public string Title { get; set; }
		public List<TaxonGroup> TaxonGroups { get; set; }
	}
}
