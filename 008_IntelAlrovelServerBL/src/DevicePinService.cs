using System;
using System.Collections.Generic;
using System.Linq;
using Intel.Alrovel.Server.BL.Helpers;
using Intel.Alrovel.Server.DA;
using Intel.Alrovel.Server.Model;
using Newtonsoft.Json.Linq;

namespace Intel.Alrovel.Server.BL
{
   /// <summary>
   /// Hub PINs: a hub asks for its PIN with its connection properties, a device finds a hub's properties by PIN, and an
   /// administrator reserves a PIN for a hub (kept until reset), resets it, draws a free one and lists the hubs' PINs.
   /// </summary>
   public class DevicePinService
   {
      private readonly IData _data;

      public DevicePinService(IData data)
      {
         _data = data;
      }

      /// <summary>
      /// The connection properties of the device that holds the PIN (none when no device does).
      /// </summary>
      public DeviceProperties LookupPin(string orgId, Device device, int pin)
      {
         ValidOrg(orgId);
         return _data.LookUpDevicePin(orgId, new DeviceProperties { Pin = pin.ToString() }, device);
      }

      public DeviceProperties ReservePin(string orgId, DeviceReservePin device)
      {
         ValidOrg(orgId);
         if (string.IsNullOrEmpty(device?.DeviceId))
            throw new ApiException(ApiError.MissingParameter);
         if (device.Pin < 0 || device.Pin > 999999)
            throw new ApiException(ApiError.InvalidPin);
         if (_data.GetDeviceDetailsById(orgId, new Device { DeviceId = device.DeviceId })?.DeviceId == null)
            throw new ApiException(ApiError.DeviceIdDoesNotExist);
         var reserved = _data.ReserveDevicePin(orgId, device);
         if (reserved.Pin == null)
            throw new ApiException(ApiError.PinAlreadyReserved);
         return reserved;
      }

      /// <summary>
      /// The device's reserved PIN becomes an ordinary one (body "deviceId").
      /// </summary>
      public DeviceProperties ResetPin(string orgId, Dictionary<string, string> body)
      {
         ValidOrg(orgId);
         if (body == null || !body.TryGetValue("deviceId", out var deviceId) || string.IsNullOrEmpty(deviceId))
            throw new ApiException(ApiError.MissingParameter);
         var device = new Device { OrgId = orgId, DeviceId = deviceId };
         if (!_data.GetDevicePinReservedState(device))
            throw new ApiException(ApiError.DeviceHasNoReservedPin);
         return _data.ResetDevicePin(device);
      }

      public DeviceProperties GetFreePin(string orgId)
      {
         ValidOrg(orgId);
         return _data.GetFreePin(orgId);
      }

      public PaginatedData<DevicePin> GetAllDevicesByPins(string orgId, bool? hasPin, bool? isReserved, string sort, bool? ascend, string query, int? page, int? limit)
      {
         ValidOrg(orgId);
         return _data.GetAllDevicesByPins(orgId, hasPin, isReserved, sort, ascend, query, page, limit);
      }

      /// <summary>
      /// A device's PIN request: its body (listenPort, certificateHash, hostname, ... and the ipAddresses array) becomes
      /// its public properties, and it gets a new PIN for the org's PinExpirationTime minutes, or keeps the one it has
      /// when RenewCurrentPIN is "False" and that one still holds.
      /// </summary>
      public DeviceProperties RequestPin(string orgId, Device device, Dictionary<string, dynamic> body)
      {
         ValidOrg(orgId);
         device = device == null ? null : _data.GetDeviceByLongToken(orgId, device);
         if (device?.DeviceId == null)
            throw new ApiException(ApiError.DeviceIdDoesNotExist);
         if (body == null)
            throw new ApiException(ApiError.MissingParameter);

         var properties = new List<DevicePinProperty>();
         foreach (var key in body.Keys.Where(k => k != "RenewCurrentPIN"))
         {
            object value = body[key];
            if (value is JArray addresses)
               properties.AddRange(addresses.Select(a => new DevicePinProperty { Key = "ip", Value = (string)a, IsPublic = "1" }));
            else
               properties.Add(new DevicePinProperty { Key = key, Value = Convert.ToString(value), IsPublic = "1" });
         }
         _data.UpdateDeviceProperties(device, properties);

         var current = _data.GetDevicePin(device);
         if (body.TryGetValue("RenewCurrentPIN", out object renew) && Convert.ToString(renew) == "False" && current.Pin != null && current.PinExpirationTime > 0)
            return current;

         var minutes = _data.GetServerPropertyByKey(orgId, "PinExpirationTime", HelperMethods.GetCurrentCultureString())?.ServerPropertyValue;
         return _data.SetDevicePin(device, new DeviceProperties { PinExpirationTime = string.IsNullOrEmpty(minutes) ? 5 : Convert.ToInt32(minutes) });
      }

      private void ValidOrg(string orgId)
      {
         if (!HelperMethods.ValidateOrgId(_data, orgId))
            throw new ApiException(ApiError.InvalidOrgID);
      }
   }
}
