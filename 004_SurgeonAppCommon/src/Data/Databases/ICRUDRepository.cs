using System.Collections.Generic;
using System.Threading.Tasks;

namespace SurgeonApp.Common.Data.Databases
{
    /// <summary>
    /// Base interface for creating a repository
    /// </summary>
    /// <typeparam name="C">the model type</typeparam>
    /// <typeparam name="T">the key type</typeparam>
    public interface ICRUDRepository<C, T> : IReadOnlyRepository<C, T>
    {
        /// <summary>
        /// Inserts a model into the repository
        /// </summary>
        /// <param name="c">the model</param>
        Task InsertAsync(C c);

        /// <summary>
        /// Deletes a model from the repository
        /// </summary>
        /// <param name="id">the model's key</param>
        Task DeleteAsync(T id);

        /// <summary>
        /// Updates an existing model in the repository
        /// </summary>
        /// <param name="c">the model</param>
        Task UpdateAsync(C c);
    }

    /// <summary>
    /// A read-only repository for data retrieval from a database
    /// </summary>
    /// <typeparam name="C">the model</typeparam>
    /// <typeparam name="T">the key type</typeparam>
    public interface IReadOnlyRepository<C, T>
    {
        /// <summary>
        /// Retrieves a model from the repository
        /// </summary>
        /// <param name="id">a model's key</param>
        /// <returns>Model of type <typeparamref name="C"/></returns>
        C Get(T id);

        /// <summary>
        /// Retrieves models from the repository
        /// </summary>
        /// <returns>List of model of type <typeparamref name="C"/></returns>
        List<C> Get();

        /// <summary>
        /// Retrieves a model from the repository
        /// </summary>
        /// <param name="id">a model's key</param>
        /// <returns>Model of type <typeparamref name="C"/></returns>
        Task<C> GetAsync(T id);

        /// <summary>
        /// Retrieves models from the repository
        /// </summary>
        /// <returns>List of model of type <typeparamref name="C"/></returns>
        Task<List<C>> GetAsync();
    }
}
