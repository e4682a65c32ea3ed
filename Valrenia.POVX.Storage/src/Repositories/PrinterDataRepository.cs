/*
 * Reads and writes per-printer data rows over the provider's shared session connection. Rows are
 * keyed by printer uid, content id and the content type's FullName. FindPrinterData matches all
 * three keys, while the RemovePrinterData overloads delete by uid alone, by uid and type, or by
 * all three. Init creates the table and must run before other calls, and DropStorage calls it
 * again after ClearAll.
 */
using Valrenia.POVX.Logs;
using Valrenia.POVX.Storage.Core;
using Valrenia.POVX.Storage.DataProviders;
using Valrenia.POVX.Storage.Model;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Valrenia.POVX.Storage.Repositories
{
    /// <summary>
    /// The printers_data table on a shared provider session, used on platforms other than iOS.
    /// </summary>
    class PrinterDataRepository : SqliteNetDataProvider<PrinterDataEntity>, IPrinterDataRepository<PrinterDataEntity>
    {
        public bool Init()
        {
            // sqlite-net's CreateTable creates the table only when it is absent, so repeated calls
            // keep existing rows.
            _session.DbConnection.CreateTable<PrinterDataEntity>();
            return true;
        }
        public void DropStorage()
        {
            ClearAll();
            // Running Init after ClearAll makes sure the table exists for later reads and writes.
            Init();
        }

        /// <summary>
        /// Id 0 means the row is not stored yet, because SQLite assigns AutoIncrement keys from 1.
        /// Success means exactly one row was affected.
        /// </summary>
        public Task<bool> CreateOrUpdate(PrinterDataEntity data)
        {
			int result;
			if (data.Id == 0)
			{
				// Insert returns the number of rows added, and an auto-increment key is written
				// back into data.Id.
				result = _session.DbConnection.Insert(data);
			}
			else
			{
				result = _session.DbConnection.Update(data);
			}
			// The SQL runs synchronously before Task.FromResult, so the work is already done by
			// the time the caller awaits.
			return Task.FromResult(result == 1);
        }

        public async Task<bool> Delete(PrinterDataEntity data)
        {
            var result = await Remove(data);
            if (result)
            {
                PLog.V($"Removed printerConnectorData from storage: {data.ToString()}");
            }
            return result;
        }

        public async Task<IList<PrinterDataEntity>> AllAsync()
        {
            return await GetAllAsync();
        }

        public IList<PrinterDataEntity> All()
        {
            return GetAll();
        }

        public async Task<PrinterDataEntity> FindByUid(string uid)
        {
            return await FindOne(x => x.Uid == uid);
        }

        public async Task<IList<PrinterDataEntity>> FindPrinterData(string printerUid, string contentId, Type dataType)
        {
            // For example, typeof(PrinterSettings) matches content_type
            // 'Valrenia.POVX.Storage.Model.PrinterSettings', and the assembly name plays no part.
            return await FindAll(x => x.PrinterUid == printerUid &&
            x.ContentType == dataType.FullName && x.ContentId == contentId);
        }

        public bool RemovePrinterData(string printerUid)
        {
            // The ? binds printerUid as a parameter, and the affected row count is discarded, so
            // true is returned even when nothing matched.
            _session.DbConnection.Execute($"delete from printers_data where printer_uid=?", new object[] { printerUid });
            return true;
        }

        public bool RemovePrinterData(string printerUid, Type contentType)
        {
            _session.DbConnection.Execute($"delete from printers_data where printer_uid=? and content_type=?", new object[] { printerUid, contentType.FullName });
            return true;
        }

        public bool RemovePrinterData(string printerUid, string contentId, Type contentType)
        {
            _session.DbConnection.Execute($"delete from printers_data where printer_uid=? and content_id=? and content_type=?", new object[] { printerUid, contentId, contentType.FullName });
            return true;
        }
    }
}
