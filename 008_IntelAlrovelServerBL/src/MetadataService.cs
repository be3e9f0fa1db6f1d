using System.Collections.Generic;
using Intel.Alrovel.Server.DA;
using Intel.Alrovel.Server.Globalization;
using Intel.Alrovel.Server.Model;

namespace Intel.Alrovel.Server.BL
{
   /// <summary>
   /// Device metadata: names that an org defines, and the value each device has for them.
   /// </summary>
   public class MetadataService
   {
      private readonly IDataAccess _dataAccess;

      public MetadataService(IDataAccess dataAccess)
      {
         _dataAccess = dataAccess;
      }

      public PaginatedData<MetadataValue> GetDeviceMetadataList(string orgId, string language, string sort, bool? ascend, string query, int? page, int? limit)
      {
         ValidatePaging(page, limit);
         return _dataAccess.MetadataGetList(orgId, language, sort, ascend, query, page, limit);
      }

      /// <summary>
      /// Every metadata name of the org with the device's value (null where it has none).
      /// </summary>
      public PaginatedData<MetadataValue> GetDeviceMetadataValueList(string orgId, string deviceId, string language, string sort, bool? ascend, string query, int? page, int? limit)
      {
         ValidatePaging(page, limit);
         GetExistingDevice(orgId, deviceId);
         return _dataAccess.MetadataGetValueList(orgId, deviceId, language, sort, ascend, query, page, limit);
      }

      /// <summary>
      /// Defines a name the org does not have yet; returns its id.
      /// </summary>
      public string MetadataInsert(string orgId, MetadataValue metadataInfo)
      {
         ValidateName(metadataInfo.Metadata);
         if (_dataAccess.MetadataGetByName(orgId, metadataInfo.Metadata) != null)
            throw new ApiException(ApiError.MetadataAlreadyExists);
         return _dataAccess.MetadataInsert(orgId, metadataInfo);
      }

      public bool MetadataUpdate(string orgId, MetadataValue metadataInfo)
      {
         ValidateName(metadataInfo.Metadata);
         if (_dataAccess.MetadataGetDetails(orgId, metadataInfo.MetadataId) == null)
            throw new ApiException(ApiError.MetadataDoesNotExists);
         var sameName = _dataAccess.MetadataGetByName(orgId, metadataInfo.Metadata);
         if (sameName != null && sameName.MetadataId != metadataInfo.MetadataId)
            throw new ApiException(ApiError.MetadataAlreadyExists);
         return _dataAccess.MetadataUpdate(orgId, metadataInfo);
      }

      /// <summary>
      /// Deletes each name with the devices' values of it; returns a message for each one that could not be deleted.
      /// </summary>
      public List<MessageModel> MetadataDeleteInBulk(string orgId, List<MetadataValue> metadataListInfo)
      {
         var failures = new List<MessageModel>();
         foreach (var metadata in metadataListInfo)
         {
            if (!_dataAccess.MetadataDelete(orgId, metadata.MetadataId))
               failures.Add(Failure(metadata, ApiError.MetadataDoesNotExists));
         }
         return failures;
      }

      /// <summary>
      /// Sets the device's value of each metadata of the org (an empty value removes it); returns a message for each
      /// one that could not be set.
      /// </summary>
      public List<MessageModel> MetadataChangeValueInBulk(string orgId, string deviceId, List<MetadataValue> metadataListInfo)
      {
         GetExistingDevice(orgId, deviceId);
         var failures = new List<MessageModel>();
         foreach (var metadata in metadataListInfo)
         {
            var definition = _dataAccess.MetadataGetDetails(orgId, metadata.MetadataId);
            if (definition == null)
            {
               failures.Add(Failure(metadata, ApiError.MetadataDoesNotExists));
               continue;
            }
            metadata.DeviceId = deviceId;
            var changed = string.IsNullOrEmpty(metadata.Value)
               ? _dataAccess.MetadataRemoveValue(metadata)
               : _dataAccess.MetadataChangeValue(deviceId, metadata);
            if (!changed)
               failures.Add(Failure(definition, ApiError.MetadataValueIncorrect));
         }
         return failures;
      }

      private void GetExistingDevice(string orgId, string deviceId)
      {
         if (_dataAccess.GetDeviceDetailsById(orgId, new Device { DeviceId = deviceId }).DeviceId == null)
            throw new ApiException(ApiError.DeviceIdDoesNotExist);
      }

      private static void ValidateName(string name)
      {
         if (string.IsNullOrWhiteSpace(name))
            throw new ApiException(ApiError.MetadataNameIncorrect);
      }

      /// <summary>
      /// A bad page or limit (below 1) is refused.
      /// </summary>
      private static void ValidatePaging(int? page, int? limit)
      {
         if (page < 1 || limit < 1)
            throw new ApiException(ApiError.InvalidParameter);
      }

      private static MessageModel Failure(MetadataValue metadata, ApiError error)
      {
         return new MessageModel
         {
            Result = error, Id = metadata.MetadataId, ItemName = metadata.Metadata, Message = Localization.ResourceManager.GetString(error.ToString())
         };
      }
   }
}
