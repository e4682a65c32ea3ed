/*
 * Stores one PrinterSettings value per printer in PrinterDataStorage. The printer uid serves as
 * both owner and content id, so a later save replaces the earlier one.
 */
using Valrenia.POVX.Logs;
using Valrenia.POVX.Storage.Model;
using System;
using System.Collections.Concurrent;
using System.Threading.Tasks;

namespace Valrenia.POVX.Storage
{
    public class PrinterSettingsStorage
    {
        PrinterDataStorage _printersDataStorage;

        public PrinterSettingsStorage()
        {
            _printersDataStorage = new PrinterDataStorage();
        }

        public async Task<bool> SaveToStorage(string ptinterUid, PrinterSettings settings)
        {
            return await _printersDataStorage
                .AddDataToStorage(ptinterUid, ptinterUid, settings);
        }

        /// <summary>
        /// Returns null when nothing has been saved for the uid.
        /// </summary>
        public async Task<PrinterSettings> FromStorage(string ptinterUid)
        {
            return await _printersDataStorage
                .GetData<PrinterSettings>(ptinterUid, ptinterUid);
        }

        /// <summary>
        /// Reports true even when no settings existed.
        /// </summary>
        public bool DeleteFromStorage(string ptinterUid)
        {
            return _printersDataStorage.RemoveData<PrinterSettings>(ptinterUid, ptinterUid);
        }
    }
}
