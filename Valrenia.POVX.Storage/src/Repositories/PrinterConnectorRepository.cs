/*
 * Default sqlite-net repository for printer connection rows, working through the shared session
 * connection of SqliteNetDataProvider. It makes sure the table exists, upserts rows matched by Uid
 * rather than by primary key, logs each successful delete, and reads either every row or one row
 * by uid.
 */
using Valrenia.POVX.Logs;
using Valrenia.POVX.Storage.Core;
using Valrenia.POVX.Storage.DataProviders;
using Valrenia.POVX.Storage.Model;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Valrenia.POVX.Storage.Repositories
{
    class PrinterConnectorRepository : SqliteNetDataProvider<PrinterConnectorDataEntity>, IStorage<PrinterConnectorDataEntity>
    {
        public bool Init()
        {
            // sqlite-net CreateTable creates the table when it is missing and adds columns new to
            // the entity, so repeated calls leave existing rows in place.
            _session.DbConnection.CreateTable<PrinterConnectorDataEntity>();
            return true;
        }
        public void DropStorage()
        {
            // Init follows ClearAll so the table exists for later calls.
            ClearAll();
            Init();
        }

        public async Task<bool> CreateOrUpdate(PrinterConnectorDataEntity data)
        {
            // Matching by Uid lets callers pass a fresh entity with Id 0. On a match its Id is
            // replaced with the stored one so Update targets that row, and CreatedAt keeps
            // whatever value the caller's object carried.
            var printerData = await FindByUid(data.Uid);

            bool result;
            if (printerData == null)
            {
                result = await Insert(data);
            }
            else
            {
                data.Id = printerData.Id;
                data.UpdatedAt = DateTime.UtcNow;
                result = await Update(data);
            }
            return result;
        }

        /// <summary>
        /// Logs through the entity's ToString, which gives the name and uid, and only when the
        /// removal succeeds.
        /// </summary>
        public async Task<bool> Delete(PrinterConnectorDataEntity data)
        {
            var result = await Remove(data);
            if(result)
            {
                PLog.V($"Removed printerConnectorData from storage: {data.ToString()}");
            }
            return result;
        }

        public async Task<IList<PrinterConnectorDataEntity>> AllAsync()
        {
            return await GetAllAsync();
        }

        public IList<PrinterConnectorDataEntity> All()
        {
            return GetAll();
        }

        public async Task<PrinterConnectorDataEntity> FindByUid(string uid)
        {
            return await FindOne(x => x.Uid == uid);
        }
    }
}
