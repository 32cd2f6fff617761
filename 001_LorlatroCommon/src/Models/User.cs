/*
 * A user profile as received from the API, with contact, region and account fields and group
 * memberships. IsEquals and the static Equals apply the same rule: two users match when their id
 * and country are equal and their group lists have the same length, with every group of the first
 * found in the second.
 */
using System.Collections.Generic;
using System.Linq;
using CommonServiceLocator;
using Lorlatro.Common.Interfaces;

namespace Lorlatro.Common.Models
{
	public class User
	{
		public string phone { get; set; }
		public string state { get; set; }
		public string lastname { get; set; }
		public string address2 { get; set; }
		public ClientUser clientuser { get; set; }
		public string city { get; set; }
		public string id { get; set; }
		public string organization { get; set; }
		public string username { get; set; }
		public string title { get; set; }
		public string worldregionid { get; set; }
		public int? distributorid { get; set; }
		public string zip { get; set; }
		public string fax { get; set; }
		public string erpcustomernumber { get; set; }
		public string firstname { get; set; }
		public long? rpps { get; set; }
		public string suffix { get; set; }
		public string country { get; set; }
		public string address { get; set; }
		public string email { get; set; }
		public string prefix { get; set; }
		public string qadrepcode { get; set; }
		public int active { get; set; }
		public string logingate { get; set; }
		public List<string> usergroups { get; set; }
		public bool IsEquals(User y)
		{
			var x = this;
			if (x.id == y.id && x.country == y.country) {
				// Except compares distinct values, so order is ignored; for example, ["a","b"] and
				// ["b","a"] match. The argument and both usergroups lists must be non-null.
				if ((x.usergroups.Count == y.usergroups.Count && !x.usergroups.Except(y.usergroups).Any()))
				{
						return true;
				}
			}
			return false;
		}

		/// <summary>
		/// The static form takes both users as arguments, so neither x nor y may be null.
		/// </summary>
		public static bool Equals(User x, User y)
		{
			if (x.id == y.id && x.country == y.country) {
				if ((x.usergroups.Count == y.usergroups.Count && !x.usergroups.Except(y.usergroups).Any()))
				{
						return true;
				}
			}
			return false;
		}
	}
}
