/*
 * Offers the same printers_data operations as the shared-session repository, but table creation,
 * inserts, updates and raw deletes each build a connection through
 * SqliteNetSession.BuildConnection. Reads, Delete and ClearAll go through the
 * SqliteNetDataprovideriOS base class. Rows are keyed by printer uid, content id and content type
 * FullName. The three RemovePrinterData overloads widen the delete from one exact key to every row
 * of a printer. Init has to create the table before other calls, and DropStorage repeats it after
 * ClearAll.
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
    /// The iOS variant of printers_data. Each write opens its own connection and disposes it when
    /// the statement finishes.
    /// </summary>
    class PrinterDataRepositoryiOS : SqliteNetDataprovideriOS<PrinterDataEntity>, IPrinterDataRepository<PrinterDataEntity>
    {
        public bool Init()
        {
            // The using block disposes the connection once CreateTable returns, and the table
            // stays for later connections.
            using (var connection = SqliteNetSession.BuildConnection())
            {
                connection.CreateTable<PrinterDataEntity>();
            }
            return true;
        }
        public void DropStorage()
        {
            ClearAll();
            Init();
        }

        /// <summary>
        /// Id 0 inserts and any other Id updates. An update of an Id that is no longer stored
        /// affects 0 rows and returns false.
        /// </summary>
        public Task<bool> CreateOrUpdate(PrinterDataEntity data)
        {
			int result;
			using (var connection = SqliteNetSession.BuildConnection())
			{
				if (data.Id == 0)
				{
					// An auto-increment key is written back into data.Id, so passing the same
					// object again goes to Update.
					result = connection.Insert(data);
				}
				else
				{
					result = connection.Update(data);
				}
			}
			// result is the affected row count, and the work has finished before Task.FromResult
			// wraps it.
			return Task.FromResult(result == 1);
        }

        public async Task<bool> Delete(PrinterDataEntity data)
        {
            var result = await Remove(data);
            if (result)
            {
                // Only a successful removal is logged, and a false result returns without a
                // message.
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
            // PrinterDataStorage takes only the first match, so any further rows with the same key
            // stay stored but are never read.
            return await FindAll(x => x.PrinterUid == printerUid &&
            x.ContentType == dataType.FullName && x.ContentId == contentId);
        }

        public bool RemovePrinterData(string printerUid)
        {
            using (var connection = SqliteNetSession.BuildConnection())
            {
                connection.Execute($"delete from printers_data where printer_uid=?", new object[] { printerUid });
            }
            return true;
        }

        public bool RemovePrinterData(string printerUid, Type contentType)
        {
            using (var connection = SqliteNetSession.BuildConnection())
            {
                // For example, typeof(PrinterSettings) removes that type's rows for every content
                // id of the printer and keeps rows of other types.
                connection.Execute($"delete from printers_data where printer_uid=? and content_type=?", new object[] { printerUid, contentType.FullName });
            }
            return true;
        }

        /// <summary>
        /// The delete needs all three columns to match exactly, so other materials or types for the
        /// same printer are kept.
        /// </summary>
        public bool RemovePrinterData(string printerUid, string contentId, Type contentType)
        {
            using (var connection = SqliteNetSession.BuildConnection())
            {
                // The count from Execute is discarded, so true comes back even when no row
                // matched.
                connection.Execute($"delete from printers_data where printer_uid=? and content_id=? and content_type=?", new object[] { printerUid, contentId, contentType.FullName });
            }
            return true;
        }
    }
}
