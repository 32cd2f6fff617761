#region using statements

using System.Collections.Generic;
using System.Threading.Tasks;
using Lorlatro.Common.Models;

#endregion using statements

namespace Lorlatro.Common.Interfaces
{
	/// <summary>
	/// Repository to recover favorite content and locales
	/// </summary>
	public interface IFavoritesRepository : IRepository
	{
		#region Methods

		/// <summary>
		/// Gets the collections asynchronous.
		/// </summary>
		/// <returns>The collections asynchronous.</returns>
		/// <param name="rows">Rows.</param>
		/// <param name="skip">Skip.</param>
		Task<IList<Collection>> GetCollectionsAsync(int rows = 50, int skip = 0);

		#endregion Methods
	}
}
