/*
 * Row of localefilters mapping a locale id, stored as localeid, to an integer view type.
 */
using Newtonsoft.Json;
using SQLite;

namespace Lorlatro.Common.Databases.SurgeonApp.Dtos
{
	[TableAttribute("localefilters")]
	public class LocaleFilterDto
	{
		public LocaleFilterDto()
		{ }

		[Column("localeid")]
		public string Id { get; set; }
		[Column("viewtype")]
		public int ViewType { get; set; }
	}
}
