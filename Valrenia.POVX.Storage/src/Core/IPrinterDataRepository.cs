using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Valrenia.POVX.Storage.Core
{
    /// <summary>
    /// Repository for storing and accessing PrinterData objects
    /// </summary>
    /// <typeparam name="T"></typeparam>
    interface IPrinterDataRepository<T>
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
        /// Synchronous form of AllAsync, returning the same stored objects.
        /// </summary>
        IList<T> All();


        /// <summary>
        /// Finds a single printerdata object with the specified unique identifier 
        /// </summary>
        /// <param name="uid">the unique identifier of the printerdata object</param>
        /// <returns>the printerdata object if it exists, null otherwise</returns>
        Task<T> FindByUid(string uid);

        /// <summary>
        /// Finds the printerdata obejct for the specified printer of the specified type 
        /// </summary>
        /// <param name="printerUid">the unique uid of the printer object</param>
        /// <param name="type">the type of the contents of the data object</param>
        ///  <param name="contentId">the id of the actual content via which findByContents returns that content</param>
        /// <returns>list of printerdata for the speicifed printer and type</returns>
        Task<IList<T>> FindPrinterData(string printerUid, string contentId, Type dataType);

        /// <summary>
        /// removes all printerdata for the printer with the specified uid
        /// </summary>
        /// <param name="printerUid">the unique identifier of the printerdata object</param>
        /// <returns>true if at least one row was deleted</returns>
        bool RemovePrinterData(string printerUid);

        /// <summary>
        /// removes all printerdata for the printer with the specified uid and makes sure its of a specified type
        /// </summary>
        /// <param name="printerUid">the unique identifier of the printerdata object</param>
        /// <param name="contentType">the type of the printerdata object</param>
        /// <returns>true if at least one row was deleted</returns>
        bool RemovePrinterData(string printerUid, Type contentType);

        /// <summary>
        /// removes all printerdata for the printer with the specified uid and makes sure its of a specified type as well as 
        /// that its content uid matches the one provided
        /// </summary>
        /// <param name="printerUid">the unique identifier of the printerdata object</param>
        /// <param name="contentId">the id of the printerdata object's content</param>
        /// <param name="contentType">the type of the printerdata object</param>
        /// <returns>true if at least one row was deleted</returns>
        bool RemovePrinterData(string printerUid, string contentId, Type contentType);
    }
}
