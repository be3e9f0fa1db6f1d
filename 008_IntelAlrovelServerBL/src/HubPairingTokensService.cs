using System.Collections.Generic;
using Intel.Alrovel.Server.BL.Utils;
using Intel.Alrovel.Server.DA;
using Intel.Alrovel.Server.Model;

namespace Intel.Alrovel.Server.BL
{
   /// <summary>
   /// Pairing of a hub by the short code that the hub shows on its screens: the admin enters the code, and the hub
   /// is registered under it with a new long token, which the hub then collects with its code.
   /// </summary>
   public class HubPairingTokensService
   {
      private readonly IDataAccess _dataAccess;
      private readonly SecureIdentifier _secureIdentifier;

      public HubPairingTokensService(IDataAccess dataAccess, SecureIdentifier secureIdentifier)
      {
         _dataAccess = dataAccess;
         _secureIdentifier = secureIdentifier;
      }

      /// <summary>
      /// Registers the hub of the short code; a code that already waits for its hub is refused.
      /// </summary>
      public VerifiedHubModel VerifyShortCode(string orgId, string shortCode)
      {
         shortCode = shortCode.Replace(" ", string.Empty);
         if (_dataAccess.GetUnpairedDeviceByShortCode(new Device { OrgId = orgId, ShortCode = shortCode }).DeviceId != null)
            throw new ApiException(ApiError.AlreadyValidatedShortCode);
         var hub = _dataAccess.InsertHubDevice(new Device { OrgId = orgId, ShortCode = shortCode, LongToken = _secureIdentifier.CreateToken() });
         return new VerifiedHubModel { IsPaired = hub.DeviceId != null };
      }

      /// <summary>
      /// The hub's poll with the code it shows: "Inactive" until an administrator has entered the code; then the hub
      /// is paired under its FQDN and friendly name and gets its long token ("Active").
      /// </summary>
      public Dictionary<string, string> CollectShortCode(string orgId, string shortCode, string fqdn, string friendlyName)
      {
         var hub = _dataAccess.SetDevicePairingInfo(new Device { OrgId = orgId, ShortCode = shortCode.Replace(" ", string.Empty), Fqdn = fqdn, FriendlyName = friendlyName });
         return hub.DeviceId == null
            ? new Dictionary<string, string> { { "tokenStatus", "Inactive" } }
            : new Dictionary<string, string> { { "tokenStatus", "Active" }, { "longToken", hub.LongToken } };
      }

      /// <summary>
      /// The status of a hub's long token: "Active" (paired), "Inactive" (its code not collected yet) or "Disabled"
      /// (by an administrator).
      /// </summary>
      public Dictionary<string, string> GetTokenStatus(string orgId, string longToken)
      {
         var hub = _dataAccess.GetDeviceByLongToken(orgId, longToken);
         if (hub.DeviceId == null)
            throw new ApiException(ApiError.DeviceLongTokenDoesNotExist);
         return new Dictionary<string, string> { { "tokenStatus", hub.IsEnabled == false ? "Disabled" : hub.IsPaired == 1 ? "Active" : "Inactive" } };
      }
   }
}
