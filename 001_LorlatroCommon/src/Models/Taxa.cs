/*
 * A taxon row stored in the Taxa table and requested from the API. RequestJSONString gives the
 * request path that selects its four fields, and BaseDto.GetJsonForType reads that path.
 */
using Lorlatro.Common.Dtos;
using Lorlatro.Common.Interfaces;
using Newtonsoft.Json;
using SQLite;

namespace Lorlatro.Common.Models
{
	[Table("Taxa")]
	public class Taxa : BaseDto<string>, IItem
	{
        [JsonProperty("id")]
        [Column("id")]
		public string Id { get; set; }
		[Column("taxongroupid")]
		public string TaxonGroupId { get; set; }
		[Column("title")]
		public string Title { get; set; }
		[Column("sortorder")]
		public int? SortOrder { get; set; }
				
		public override string RequestJSONString()
		{
            return "taxa?select=id,taxongroupid,title,sortorder&";
		}
		/// <summary>
		/// Id "lorlatro" is used to mean the catch-all taxon.
		/// </summary>
		public bool IsAll => Id == "lorlatro";
		public string DisplayTitle => Title;
	}
}
