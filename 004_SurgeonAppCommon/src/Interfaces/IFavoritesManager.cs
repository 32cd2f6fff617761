using System.Collections.Generic;
using System.Threading.Tasks;
using Lorlatro.Common.Models;

namespace SurgeonApp.Common.Interfaces
{
    /// <summary>
    /// Manages the favorites collections and their favorited items
    /// </summary>
    public interface IFavoritesManager
    {
        /// <summary>
        /// Retrieves a list of collections with or without favorites.
        /// </summary>
        /// <param name="withChildren">optional boolean to indicate whether or not to include favorites</param>
        /// <returns>List of <see cref="Collection"/></returns>
        Task<IList<Collection>> GetCollectionsAsync(bool withChildren = false);

        /// <summary>
        /// Retrieves a collection using the collection's id
        /// </summary>
        /// <param name="id">the id of the collection</param>
        /// <param name="withChildren">optional boolean to indicate whether or not to include favorites</param>
        /// <returns><see cref="Collection"/></returns>
        Task<Collection> GetCollectionAsync(string id, bool withChildren = false);

        /// <summary>
        /// Creates the supplied collections.
        /// </summary>
        /// <param name="items">collection to create</param>
        /// <returns>List of <see cref="Collection"/> which were created</returns>
        Task<IList<Collection>> CreateCollectionsAsync(List<Collection> items);

        /// <summary>
        /// Creates the supplied collection.
        /// </summary>
        /// <param name="item">collection to create</param>
        /// <returns><see cref="Collection"/> which was created</returns>
        Task<Collection> CreateCollectionAsync(Collection item);

        /// <summary>
        /// Updates the supplied collections
        /// </summary>
        /// <param name="items">collections to update</param>
        /// <returns>List of <see cref="Collection"/> whcih were updated</returns>
        Task<IList<Collection>> UpdateCollectionsAsync(List<Collection> items);

        /// <summary>
        /// Updates the supplied collection
        /// </summary>
        /// <param name="item">collection to update</param>
        /// <returns><see cref="Collection"/> which was updated</returns>
        Task<Collection> UpdateCollectionAsync(Collection item);

        /// <summary>
        /// Deletes the supplied collections
        /// </summary>
        /// <param name="items">collections to delete</param>
        /// <returns>List of <see cref="Collection"/> which were deleted</returns>
        Task<IList<Collection>> DeleteCollectionsAsync(List<Collection> items);

        /// <summary>
        /// Deletes the supplied collection
        /// </summary>
        /// <param name="item">collection to delete</param>
        /// <returns><see cref="Collection"/> which was deleted</returns>
        Task<Collection> DeleteCollectionAsync(Collection item);
    }
}
