/*
 * Row of the Closures table pairing an Ancestor with a Descendant and an integer Distance, fetched
 * through the closures? request path.
 */
using Newtonsoft.Json;
using SQLite;
using Lorlatro.Common.Models;
using Lorlatro.Common.Dtos;

namespace Lorlatro.Common.Databases.SurgeonApp.Dtos
{
	[TableAttribute("Closures")]
	public class Closure : BaseDto<string>
	{
		public string Ancestor { get; set; }
		public string Descendant { get; set; }
		public int Distance { get; set; }
		public override string RequestJSONString()
		{
			return "closures?";
		}

		public Closure()
		{ }
	}
}
