/*
 * Adds IRepository to FavoritesRepository's interfaces and declares Scalar, which holds a single
 * Count integer.
 */
using Lorlatro.Common.Databases.SurgeonApp.Scripts;
using Lorlatro.Common.Interfaces;

namespace Lorlatro.Common.Databases.SurgeonApp
{
    public partial class FavoritesRepository : IRepository
    {
    }

    internal class Scalar
    {
        public int Count { get; set; }
    }
}
