/*
 * Holds a locale's id, name and country id; unlike Locale it has no table attribute, base class or
 * request path.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using SQLite;
using Lorlatro.Common.Models;
using Lorlatro.Common.Dtos;

namespace Lorlatro.Common.Databases.SurgeonApp.Dtos
{
	public class AKLocale
	{
		public string Id { get; set; }
		public string Name { get; set; }
		public string CountryId { get; set; }

		public AKLocale()
		{ }

	}
}
