/*
 * Describes a featured "what's new" item that is stored in the SQLite table whatsnew and filled
 * from JSON. Id, Description and Title map from the JSON names id, featureddescription and
 * displaytitle. The assettypeid, assetid and date properties have no JsonProperty, so Json.NET
 * matches them by property name.
 */
using Newtonsoft.Json;
using SQLite;
using SurgeonApp.Common.Models;
using System;

namespace SurgeonApp.Common.Dtos
{
	[Table("whatsnew")]
	public class Feature : BaseModel<int>
	{
		[PrimaryKey]
		[JsonProperty("id")]
		public int Id { get;set; }

		[Column("Description")]
		[JsonProperty("featureddescription")]
		public string Description { get; set; }

		[Column("Title")]
		[JsonProperty("displaytitle")]
		public string Title { get; set; }

		[Column("assettypeid")]
		public string assettypeid
		{
			get;set;
		}

		[Column("assetid")]
		public string assetid
		{
			get;set;
		}

		[Column("date")]
		public DateTime date
		{
			get; set;
		}

		/// <summary>
		/// Returns the relative request string for this model, "features?".
		/// </summary>
		public override string RequestJSONString()
		{
			return "features?";
		}
	}
}
