/*
 * Keeps per-material printer offsets in PrinterDataStorage, using the printer uid as owner and
 * MaterialId as content id. Saving again under the same printer and material overwrites the
 * earlier record.
 */
using Valrenia.POVX.Logs;
using Valrenia.POVX.Storage.Model;
using System;
using System.Collections.Concurrent;
using System.Threading.Tasks;

namespace Valrenia.POVX.Storage
{
    public class PrinterSettingsMatFileStorage
    {
        PrinterDataStorage _printersDataStorage;
        ConcurrentDictionary<string, PrinterSettingsMatFile> _printersMaterial;

        public PrinterSettingsMatFileStorage()
        {
            _printersDataStorage = new PrinterDataStorage();
            _printersMaterial = new ConcurrentDictionary<string, PrinterSettingsMatFile>();
        }

        /// <summary>
        /// settings must not be null, because its MaterialId supplies the content id.
        /// </summary>
        public async Task<bool> SaveToStorage(string ptinterUid, PrinterSettingsMatFile settings)
        {
            return await _printersDataStorage
                .AddDataToStorage(ptinterUid, settings.MaterialId, settings);
        }

        public async Task<PrinterSettingsMatFile> FromStorage(string ptinterUid, string materialId)
        {
            return await _printersDataStorage
                .GetData<PrinterSettingsMatFile>(ptinterUid, materialId);
        }

        /// <summary>
        /// Always returns true, because RemoveData does.
        /// </summary>
        public bool DeleteFromStorage(string ptinterUid, string materialId)
        {
            return _printersDataStorage.RemoveData<PrinterSettingsMatFile>(ptinterUid, materialId);
        }

        /// <summary>
        /// Passes the PrinterSettingsMatFile type so the removal is aimed at material entries
        /// rather than at all of the printer's data.
        /// </summary>
        public void DeleteAllMaterialsForPrinter(string printerUid)
        {
            _printersDataStorage.RemoveForPrinter(printerUid, typeof(PrinterSettingsMatFile));
        }
    }
}
