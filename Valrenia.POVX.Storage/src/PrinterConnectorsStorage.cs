/*
 * Loads, caches, adds and deletes printer connections. A platform-specific repository holds
 * PrinterConnectorDataEntity rows, and each row names its IPrinterSerializer implementation by
 * full type name. That type is found by scanning the loaded assemblies, built through its
 * parameterless constructor and used to turn the row into a PrinterConnectorDataWrapper. The
 * constructor initializes both repositories and fills a static cache keyed by uid from every
 * stored row. GetPrinters and GetPrintersAsync rebuild that cache by default, AddPrinter refuses
 * uids it already holds, and DeletePrinter and Clear remove entries from it.
 */
using Valrenia.POVX.Logs;
using Valrenia.POVX.Printers;
using Valrenia.POVX.Storage.Core;
using Valrenia.POVX.Storage.Model;
using Valrenia.POVX.Storage.Repositories;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using Xamarin.Essentials;

namespace Valrenia.POVX.Storage
{
    public class PrinterConnectorsStorage
    {          
        /// <summary>
        /// Static, so every instance of this class reads and replaces the same uid-to-wrapper map.
        /// </summary>
        private static ConcurrentDictionary<string, PrinterConnectorDataWrapper> _cachedPrinters = new ConcurrentDictionary<string, PrinterConnectorDataWrapper>();

        private IStorage<PrinterConnectorDataEntity> _printerConnectorRepository = null;
        /// <summary>
        /// Always the PrinterDataRepository type, on iOS as well; it is used only to delete a
        /// printer's data rows.
        /// </summary>
        private PrinterDataRepository _printerdataRepository = null;

        public PrinterConnectorsStorage()
        {
            // The Xamarin.Essentials platform check picks the iOS repository variant, and every
            // other platform gets the default one.
            if (DeviceInfo.Platform == DevicePlatform.iOS)
            {
                Init(new PrinterConnectorRepositoryiOS());
            }
            else
            {
                Init(new PrinterConnectorRepository());
            }
        }

        /// <summary>
        /// Reads every row and keeps only those that deserialize. By default it then replaces the
        /// whole cache with the result, so rows that failed to deserialize drop out of the cache.
        /// </summary>
        public async Task<IList<PrinterConnectorDataWrapper>> GetPrintersAsync(bool rebuildCacheDictionary = true)
        {
            var printersEntities = await _printerConnectorRepository.AllAsync();
            var printersData = DeserializePrinters(printersEntities);
            if (rebuildCacheDictionary)
                BuildCacheDictionary(printersData);

            return printersData;
        }

        /// <summary>
        /// Synchronous twin of GetPrintersAsync; Init calls it while the object is being
        /// constructed.
        /// </summary>
        public IList<PrinterConnectorDataWrapper> GetPrinters(bool rebuildCacheDictionary = true)
        {
            var printersEntities = _printerConnectorRepository.All();
            var printersData = DeserializePrinters(printersEntities);
            if (rebuildCacheDictionary)
                BuildCacheDictionary(printersData);
            return printersData;
        }

        /// <summary>
        /// Reads the row through Repository and deserializes it without reading or changing the
        /// cache. Returns null when the uid has no row, when its SerializerType is not among the
        /// scanned FullNames, when the created object is not an IPrinterSerializer, or when
        /// Deserialize itself yields null.
        /// </summary>
        public async Task<PrinterConnectorDataWrapper> GetPrinterByUid(string uid)
        {
            var printerConnectorData = await Repository.FindByUid(uid);
            PrinterConnectorDataWrapper result = null;
            if (printerConnectorData != null)
            {
                // Rescans every loaded assembly on each call.
                var availableSerializerTypes = GetAvailableSerializeTypes();
                if (availableSerializerTypes.ContainsKey(printerConnectorData.SerializerType))
                {
                    var serializerType = availableSerializerTypes[printerConnectorData.SerializerType];
                    // The empty Type array selects the public parameterless constructor, so every
                    // serializer type needs one.
                    var ctor = serializerType.GetConstructor(new Type[] { });
                    var printerSerializeInstance = ctor.Invoke(null);
                    if (printerSerializeInstance != null)
                    {
                        IPrinterSerializer serializer = printerSerializeInstance as IPrinterSerializer;
                        result = serializer?.Deserialize(printerConnectorData);
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Removes the connection row and then any printers_data rows for the same uid. The cache
        /// entry is removed when the connection row is deleted.
        /// </summary>
        public async Task<bool> DeletePrinter(string uid)
        {
            var printerConnectordata = await _printerConnectorRepository.FindByUid(uid);
            var result = false;
            if (printerConnectordata != null)
            {
                // The printers_data rows and the cache entry are touched only after this delete
                // reports success. A failed delete, or an unknown uid, returns false and leaves
                // both as they were.
                result = await _printerConnectorRepository.Delete(printerConnectordata);
                if (result)
                {
                    _printerdataRepository.RemovePrinterData(uid);
                    _cachedPrinters.TryRemove(uid, out _);
                    Logs.PLog.V($"PrintersManager: delete printer by uid '{uid}' - success");
                }
                else
                    Logs.PLog.V($"PrintersManager: delete printer by uid '{uid}' - failed");
            }
            else
            {
                Logs.PLog.V($"PrintersManager: delete printer by uid '{uid}' - printer not found");
            }
            return result;
        }
        

        /// <summary>
        /// Returns false without writing when the uid is already cached. Otherwise the row is
        /// inserted, or updated if the table has the uid but the cache does not. The row is then
        /// read back and deserialized. True comes back only when the resulting wrapper enters the
        /// cache, so a saved row whose serializer can't be resolved stays in the table while the
        /// call reports false.
        /// </summary>
        public async Task<bool> AddPrinter(PrinterConnectorDataEntity printerConnectorData)
        {
            var result = false;
            if (!_cachedPrinters.ContainsKey(printerConnectorData.Uid))
            {
                if (await _printerConnectorRepository.CreateOrUpdate(printerConnectorData))
                {
                    var printerConnectorDataWrapper = await GetPrinterByUid(printerConnectorData.Uid);
                    if(printerConnectorDataWrapper != null)
                    {
                        result = _cachedPrinters.TryAdd(printerConnectorData.Uid, printerConnectorDataWrapper);
                    }
                }
            }
            return result;
        }       

        /// <summary>
        /// Resets only the connection table and the cache; rows in printers_data are left in place.
        /// </summary>
        public void Clear()
        {
            Repository.DropStorage();
            _cachedPrinters.Clear();
        }

        public IStorage<PrinterConnectorDataEntity> Repository
        {
            get
            {
                return _printerConnectorRepository;
            }
        }

        /// <summary>
        /// Maps FullName to Type for every type in a non-dynamic loaded assembly whose interfaces
        /// include IPrinterSerializer. Two such types sharing a FullName make Dictionary.Add throw
        /// ArgumentException.
        /// </summary>
        IDictionary<string, Type> GetAvailableSerializeTypes()
        {
            IDictionary<string, Type> result = new Dictionary<string, Type>();
            var assemblies = AppDomain.CurrentDomain.GetAssemblies();
            foreach (var assembly in assemblies)
            {
                if (assembly.IsDynamic) continue;
                var types = assembly.GetTypes().Where(type => type.GetInterfaces().Contains(typeof(IPrinterSerializer)))
                    .ToList();
                foreach (var type in types)
                {
                    result.Add(type.FullName, type);
                }
            }
            return result;
        }

        /// <summary>
        /// With force true, the default that every caller here uses, the map is emptied and
        /// refilled. Force false fills the map only when it is empty. TryAdd ignores a repeated
        /// uid, so the first wrapper for that uid wins.
        /// </summary>
        void BuildCacheDictionary(IList<PrinterConnectorDataWrapper> printers, bool force = true)
        {
            if (_cachedPrinters.IsEmpty || force)
            {
                _cachedPrinters.Clear();
                foreach (var printer in printers)
                {
                    _cachedPrinters.TryAdd(printer.Uid, printer);
                }
            }
        }

        /// <summary>
        /// Returns an empty list when the scan finds no serializer types. Rows naming an unknown
        /// serializer, and rows the serializer turns into null, are skipped, and each printer that
        /// is added gets a log line.
        /// </summary>
        IList<PrinterConnectorDataWrapper> DeserializePrinters(IList<PrinterConnectorDataEntity> printersEntities)
        {
            var printersData = new List<PrinterConnectorDataWrapper>();
            var availableSerializeTypes = GetAvailableSerializeTypes();
            if (availableSerializeTypes.Count > 0)
            {
                foreach (var printerConnectorData in printersEntities)
                {
                    // TryGetValue leaves serializerType null for an unknown name, and the next
                    // check relies on that.
                    availableSerializeTypes.TryGetValue(printerConnectorData.SerializerType, out var serializerType);
                    if (serializerType != null)
                    {
                        var ctor = serializerType.GetConstructor(new Type[] { });
                        var printerSerializeInstance = ctor.Invoke(null);
                        if (printerSerializeInstance != null)
                        {
                            IPrinterSerializer serializer = printerSerializeInstance as IPrinterSerializer;
                            var printerData = serializer.Deserialize(printerConnectorData);                            
                            if (printerData != null)
                            {
                                printersData.Add(printerData);
                                Logs.PLog.V($"GetPrinters: add printer to list [{printerData.Uid}]");
                            }
                        }
                        else
                            Logs.PLog.V($"GetPrinters: IPrinterSerializer do not recovery for printer {printerConnectorData.Uid} -> serializer type: {printerConnectorData.SerializerType}");
                    }
                }
            }
            return printersData;
        }

        /// <summary>
        /// Both repositories must be assigned and initialized before GetPrinters runs, because it
        /// reads the connector table.
        /// </summary>
        private void Init(IStorage<PrinterConnectorDataEntity> repository)
        {
            _printerConnectorRepository = repository;
            _printerdataRepository = new PrinterDataRepository();
            _printerConnectorRepository.Init();
            _printerdataRepository.Init();
            var printers = GetPrinters(true);
            BuildCacheDictionary(printers);
        }
    }
}
