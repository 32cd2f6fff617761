/*
 * Returns the name of the member that calls it, supplied at the call site through
 * CallerMemberName.
 */
using static Lorlatro.Common.Databases.SurgeonApp.Helpers.Logging;
using Lorlatro.Common.Databases.SurgeonApp.Scripts;
using Lorlatro.Common.Databases.SurgeonApp.Services;
using Lorlatro.Common.Interfaces;
using Lorlatro.Common.Models;
using SQLite;
using System.Runtime.CompilerServices;

namespace Lorlatro.Common.Databases.SurgeonApp
{
	public partial class FavoritesRepository : IFavoritesRepository
	{
		/// <summary>
		/// PopulateCollectionsAsync uses this to name its analytics timing entry, and passing an
		/// explicit argument returns that argument instead.
		/// </summary>
		public static string GetCaller([CallerMemberName]string caller = null)
		{
			return caller;
		}
	}
}
