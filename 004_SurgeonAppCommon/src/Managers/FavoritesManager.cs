/*
 * Backs IFavoritesManager with a FavoritesRepository built on first use. Every read loads all
 * stored collections, and a lookup by id filters that full list. Each single-item call wraps its
 * item in a one-element list, runs the list version and hands back that list's first element.
 * Updates are the same saves as creates.
 */
namespace SurgeonApp.Common.Managers
{
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading.Tasks;

    using Lorlatro.Common.Databases.SurgeonApp;
    using Lorlatro.Common.Interfaces;
    using Lorlatro.Common.Models;
    using SurgeonApp.Common.Interfaces;

    using CommonServiceLocator;

    /// <summary>
    /// The user's own collections, kept in the favorites database. The repository reads collections
    /// without their assets, so withChildren has nothing more to add.
    /// </summary>
    public class FavoritesManager : ManagerBase<FavoritesManager>, IFavoritesManager
    {
        private FavoritesRepository _repository;

        /// <summary>
        /// The repository is built on the first access from the services the locator holds at that
        /// moment, and later accesses reuse it. The service locator must therefore be set up before
        /// the first call.
        /// </summary>
        private FavoritesRepository repository => _repository ?? (_repository = new FavoritesRepository(
            ServiceLocator.Current.GetInstance<ISQLite>(),
            device,
            ServiceLocator.Current.GetInstance<IAnalytics>(),
            ServiceLocator.Current.GetInstance<IApiParameters>(),
            ServiceLocator.Current.GetInstance<ILog>()));

        public async Task<IList<Collection>> GetCollectionsAsync(bool withChildren = false)
        {
            // int.MaxValue is the limit, so no stored collection is left out. withChildren is not
            // passed on.
            return await repository.GetCollectionsAsync(int.MaxValue).ConfigureAwait(false);
        }

        public async Task<Collection> GetCollectionAsync(string id, bool withChildren = false)
        {
            // Yields the first collection whose Id equals id, or null when none does or the list
            // is empty.
            return (await GetCollectionsAsync(withChildren).ConfigureAwait(false)).FirstOrDefault(c => c.Id == id);
        }

        public async Task<IList<Collection>> CreateCollectionsAsync(List<Collection> items)
        {
            // The saves run one at a time, in list order. If one throws, the earlier saves stay
            // done and the later ones are never tried.
            foreach (var item in items)
                await repository.SaveCollectionAsync(item).ConfigureAwait(false);
            // The list that was passed in comes back as is; nothing is read again from the
            // database.
            return items;
        }

        public async Task<Collection> CreateCollectionAsync(Collection item)
        {
            // Wrapped in a one-element list, the item comes back as First() of that list.
            return (await CreateCollectionsAsync(new List<Collection> { item }).ConfigureAwait(false)).First();
        }

        /// <summary>
        /// An update is the same SaveCollectionAsync call as a create.
        /// </summary>
        public Task<IList<Collection>> UpdateCollectionsAsync(List<Collection> items) => CreateCollectionsAsync(items);

        public Task<Collection> UpdateCollectionAsync(Collection item) => CreateCollectionAsync(item);

        public async Task<IList<Collection>> DeleteCollectionsAsync(List<Collection> items)
        {
            // The deletes run one at a time, in list order, and stop at the first one that throws.
            foreach (var item in items)
                await repository.DeleteCollectionAsync(item).ConfigureAwait(false);
            return items;
        }

        public async Task<Collection> DeleteCollectionAsync(Collection item)
        {
            return (await DeleteCollectionsAsync(new List<Collection> { item }).ConfigureAwait(false)).First();
        }
    }
}
