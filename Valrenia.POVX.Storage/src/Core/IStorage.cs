using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Valrenia.POVX.Storage.Core
{
    /// <summary>
    /// A generic Storage object that can be used for storing any Type of data-object
    /// Handles all general CRUD operations and data sorting and ordering
    /// </summary>
    /// <typeparam name="T">data-type to be stored </typeparam>
    public interface IStorage<T>
    {
        /// <summary>
        /// Initialize the store
        /// </summary>
        /// <returns>true if storage is successfully initially created</returns>
        bool Init();

        /// <summary>
        /// Deletes all data from the store
        /// </summary>
        void DropStorage();

        /// <summary>
        /// Saves the data-object in the storage 
        ///  if the object contains a blank uid or doesn't  alrealdy exist in the store it'll be inserted
        ///  otherwise it'll be updated
        /// </summary>
        /// <param name="data">the object to save</param>
        /// <returns>true if an expected amount of rows changed in the storage</returns>
        Task<bool> CreateOrUpdate(T data);

        /// <summary>
        /// Removes the data from storage
        /// uses and identifies stored data by the object's id
        /// </summary>
        /// <param name="data"></param>
        /// <returns>true if an expected amount of rows changed in the storage</returns>
        Task<bool> Delete(T data);

        /// <summary>
        /// Fetches all data from storage
        /// </summary>
        /// <returns>all the objects stored in database, otherwise null</returns>
        Task<IList<T>> AllAsync();

        /// <summary>
        /// Synchronous counterpart of AllAsync, for callers that cannot await.
        /// </summary>
        IList<T> All();

        /// <summary>
        /// Finds a single data object with the specified unique identifier 
        /// </summary>
        /// <param name="uid">the unique identifier of the data object</param>
        /// <returns>the data object if it exists, null otherwise</returns>
        System.Threading.Tasks.Task<T> FindByUid(string uid);
    }
}
