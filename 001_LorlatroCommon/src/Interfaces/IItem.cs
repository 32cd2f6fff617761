/*
 * Minimal identity for lists: a read-only id and display title.
 */
namespace Lorlatro.Common.Interfaces
{
    public interface IItem
    {
        #region Properties

        string Id { get; }

        string DisplayTitle { get; }

        #endregion Properties
    }
}
