using System.Collections.Generic;
using Intel.Alrovel.Server.DA;
using Intel.Alrovel.Server.Model;

namespace Intel.Alrovel.Server.BL
{
   /// <summary>
   /// The paired devices (hubs and clients) of an org as the admin sees them: list, details, enable or disable,
   /// delete, properties and configuration; and the check-in that a device's profile request records.
   /// </summary>
   public class DevicesService
   {
      private readonly IData _dataAccess;

      public DevicesService(IData dataAccess)
      {
         _dataAccess = dataAccess;
      }

      public Device GetDevice(string orgId, Device device)
      {
         var found = _dataAccess.GetDeviceDetailsById(orgId, device);
         if (found?.DeviceId == null)
            throw new ApiException(ApiError.DeviceNotFound);
         return found;
      }

      public PaginatedData<Device> RetrievesDevices(string orgId, bool? unassigned, string sort, bool? ascend, string query, int? page, int? limit)
      {
         return _dataAccess.GetDevices(orgId, unassigned, sort, ascend, query, page, limit);
      }

      /// <summary>
      /// The devices of one type: deviceType is the device's is_hub value (0 client, 1 hub).
      /// </summary>
      public PaginatedData<Device> RetrievesDevices(string orgId, bool? unassigned, int deviceType, string sort, bool? ascend, string query, int? page, int? limit)
      {
         return _dataAccess.GetDevices(orgId, deviceType, unassigned, sort, ascend, query, page, limit);
      }

      public List<DeviceProperty> GetDeviceProperties(string orgId, Device device, bool onlyPublic)
      {
         GetDevice(orgId, device);
         return _dataAccess.GetDevicePropertiesById(device, onlyPublic);
      }

      public ConfigurationsModel GetDeviceVersion(string orgId, Device device)
      {
         GetDevice(orgId, device);
         return _dataAccess.GetDeviceVersion(device);
      }

      public Device SetDeviceIsEnabled(string orgId, Device device)
      {
         if (device?.IsEnabled == null)
            throw new ApiException(ApiError.MissingParameter);
         var updated = _dataAccess.SetDeviceIsEnabled(orgId, device);
         if (updated?.DeviceId == null)
            throw new ApiException(ApiError.DeviceNotFound);
         return updated;
      }

      /// <summary>
      /// Deletes the hub (or client) of the org that has the given FQDN.
      /// </summary>
      public List<Device> DeleteDevice(string orgId, HubModel hubInfo)
      {
         if (string.IsNullOrWhiteSpace(hubInfo.Fqdn))
            throw new ApiException(ApiError.InvalidFqdn);
         var device = _dataAccess.GetDeviceByFqdn(new Device { OrgId = orgId, Fqdn = hubInfo.Fqdn });
         if (device.DeviceId == null)
            throw new ApiException(ApiError.DeviceNotFound);
         return DeleteDevice(orgId, device);
      }

      public List<Device> DeleteDevice(string orgId, Device device)
      {
         var deleted = _dataAccess.DeleteDevice(new Device { OrgId = orgId, DeviceId = device.DeviceId });
         if (deleted.Count == 0)
            throw new ApiException(ApiError.DeviceNotFound);
         return deleted;
      }

      public void UpdateLastCheckIn(string orgId, string token)
      {
         _dataAccess.UpdateLastCheckInDevice(orgId, token);
      }
   }
}
