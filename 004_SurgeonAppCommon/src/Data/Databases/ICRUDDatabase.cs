using SurgeonApp.Common.Models;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace SurgeonApp.Common.Data.Databases
{
    /// <summary>
    /// Base interface for creating a database
    /// </summary>
    interface ICRUDDatabase
    {
        /// <summary>
        /// Retrieves and maps database query results to a model of type <typeparamref name="T"/> with key of type <typeparamref name="K"/>
        /// </summary>
        /// <typeparam name="T">the model type</typeparam>
        /// <typeparam name="K">the key type</typeparam>
        /// <param name="id">the record's key</param>
        /// <returns>model of type <typeparamref name="T" /></returns>
        Task<T> GetAsync<T, K>(K id) where T : BaseModel<K>, new();

        /// <summary>
        /// Retrieves and maps database query results to model(s) of type <typeparamref name="T"/>
        /// </summary>
        /// <typeparam name="T">the model type</typeparam>
        /// <typeparam name="K">the key type</typeparam>
        /// <param name="withChildren">not currently in use</param>
        /// <returns>List of model of type <typeparamref name="T" /></returns>
        Task<List<T>> GetAsync<T, K>(bool withChildren) where T : BaseModel<K>, new();

        /// <summary>
        /// Saves a record or updates an existing record for a model of type <typeparamref name="T"/> with key of type <typeparamref name="K"/>
        /// </summary>
        /// <typeparam name="T">the model type</typeparam>
        /// <typeparam name="K">the key type</typeparam>
        /// <param name="t">a model</param>
        Task SaveAsync<T, K>(T t) where T : BaseModel<K>, new();

        /// <summary>
        /// Saves record(s) or updates existing record(s) for a list of models of type <typeparamref name="T"/> with key of type <typeparamref name="K"/>
        /// </summary>
        /// <typeparam name="T">the model type</typeparam>
        /// <typeparam name="K">the key type</typeparam>
        /// <param name="t">a list of models</param>
        Task SaveAsync<T, K>(List<T> t) where T : BaseModel<K>, new();

        /// <summary>
        /// Deletes a record from the database
        /// </summary>
        /// <typeparam name="T">the model type</typeparam>
        /// <typeparam name="K">the key type</typeparam>
        /// <param name="id">the record's key</param>
        Task DeleteAsync<T, K>(K id) where T : BaseModel<K>, new();

        /// <summary>
        /// Runs a raw query whose placeholders are filled from the objects array in order; the
        /// array length must match the placeholder count.
        /// </summary>
        Task ExecuteAsync(string query, object[] objects);
    }
}
