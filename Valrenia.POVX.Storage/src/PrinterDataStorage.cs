/*
 * Saves, loads and deletes arbitrary values per printer through a printer data repository chosen
 * by platform. A value is found by printer uid, content id and its declared type. Saving writes it
 * as UTF-8 JSON carrying $type markers and overwrites an existing match by reusing that match's
 * Id. Loading uses a binder that admits only the requested type.
 */
using Valrenia.POVX.Storage.Core;
using Valrenia.POVX.Storage.Model;
using Valrenia.POVX.Storage.Repositories;
using System;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Essentials;

namespace Valrenia.POVX.Storage
{
    /// <summary>
    /// Stores per-printer values as JSON blobs keyed by printer uid, content id and the
    /// value type's FullName.
    /// </summary>
    public class PrinterDataStorage
    {
        private IPrinterDataRepository<PrinterDataEntity> _printerDataRepository = null;

        public PrinterDataStorage()
        {
            if (DeviceInfo.Platform == DevicePlatform.iOS)
            {
                _printerDataRepository = new PrinterDataRepositoryiOS();
            }
            else
            {
                _printerDataRepository = new PrinterDataRepository();
            }
            _printerDataRepository.Init();
        }

        /// <summary>
        /// The declared T picks both the matching row and ContentType. On a match only Id and
        /// UpdatedAt carry over, while the new entity keeps its freshly generated Uid and
        /// CreatedAt. The result is whatever CreateOrUpdate returns.
        /// </summary>
        public async Task<bool> AddDataToStorage<T>(string printerUid, string contentId, T data)
        {
            var entity = ConvertDataToDbEntity(printerUid, contentId, data);
            var existEntity = (await _printerDataRepository.FindPrinterData(printerUid, contentId, typeof(T))).FirstOrDefault();
            if(existEntity != null)
            {
                entity.Id = existEntity.Id;
                entity.UpdatedAt = DateTime.UtcNow;
            }
            
            var createOrUpdateResult = await _printerDataRepository.CreateOrUpdate(entity);

            return createOrUpdateResult;
        }

        /// <summary>
        /// Only the first matching row is read; with no match the call returns default(TData),
        /// which is null for reference types.
        /// </summary>
        public async Task<TData> GetData<TData>(string printerUid, string contentId)
        {
            var result = (await _printerDataRepository
                .FindPrinterData(printerUid, contentId, typeof(TData))).FirstOrDefault();
            if(result != null)
            {
                return ConvertDbEntityToData<TData>(result);
            }
            return default(TData);
        }

        /// <summary>
        /// Returns true whatever the repository did, so callers can't tell whether a row existed.
        /// </summary>
        public bool RemoveData<T>(string printerUid, string contentId)
        {
            _printerDataRepository
                .RemovePrinterData(printerUid, contentId, typeof(T));
            return true;
        }

        /// <summary>
        /// Init runs after DropStorage so the same instance can keep storing data.
        /// </summary>
        public void Clear()
        {
            _printerDataRepository.DropStorage();
            _printerDataRepository.Init();
        }

        public void RemoveForPrinter(string printerUid)
        {
            _printerDataRepository.RemovePrinterData(printerUid);
        }

        public void RemoveForPrinter(string printerUid, Type dataType)
        {
            _printerDataRepository.RemovePrinterData(printerUid, dataType);
        }

        #region data<->entity

        /// <summary>
        /// ContentType uses FullName; for material settings that is
        /// Valrenia.POVX.Storage.Model.PrinterSettingsMatFile.
        /// </summary>
        private PrinterDataEntity ConvertDataToDbEntity<TData>(string printerUid, string contentId, TData data)
        {
            var entity = new PrinterDataEntity
            {
                ContentType = typeof(TData).FullName,
                PrinterUid = printerUid,
                ContentId = contentId
            };
            // TypeNameHandling.Objects writes a $type entry for each JSON object, and the binder
            // checks that entry when the data is read back.
            var settings = new Newtonsoft.Json.JsonSerializerSettings { TypeNameHandling = Newtonsoft.Json.TypeNameHandling.Objects };
            entity.Content = System.Text.Encoding.UTF8.GetBytes(Newtonsoft.Json.JsonConvert.SerializeObject(data, typeof(TData), settings));
            return entity;
        }

        private TData ConvertDbEntityToData<TData>(PrinterDataEntity printerData)
        {
            var settings = new Newtonsoft.Json.JsonSerializerSettings { TypeNameHandling = Newtonsoft.Json.TypeNameHandling.Objects };
            // The binder accepts only the requested type's FullName, so a blob whose graph
            // contains any other type throws instead of loading.
            settings.SerializationBinder = new ContentTypeBinder(typeof(TData));
            TData result;
            // Decodes with UTF-8, matching the encoding used when the value was saved.
            result = Newtonsoft.Json.JsonConvert.DeserializeObject<TData>(System.Text.Encoding.UTF8.GetString(printerData.Content), settings);
            return result;
        }

        private sealed class ContentTypeBinder : Newtonsoft.Json.Serialization.DefaultSerializationBinder
        {
            private readonly Type _allowedType;

            public ContentTypeBinder(Type allowedType)
            {
                _allowedType = allowedType;
            }

            /// <summary>
            /// Only typeName is compared and assemblyName is ignored, so a $type naming the same
            /// FullName in another assembly still binds to the allowed type.
            /// </summary>
            public override Type BindToType(string assemblyName, string typeName)
            {
                if (typeName == _allowedType.FullName)
                    return _allowedType;
                throw new System.Runtime.Serialization.SerializationException($"Unexpected type in stored content: {typeName}");
            }
        }
        #endregion
    }
}
