using System;
using System.Collections.Generic;
using System.Net;
using Intel.Alrovel.Server.BL.Helpers;
using Intel.Alrovel.Server.BL.Utils;
using Intel.Alrovel.Server.DA;
using Intel.Alrovel.Server.DA.Wrappers;
using Intel.Alrovel.Server.Globalization;
using Intel.Alrovel.Server.Model;

namespace Intel.Alrovel.Server.BL
{
   /// <summary>
   /// Pairing of a client by e-mail: the client asks with its machine name and its user's e-mail and gets an
   /// authorization (long) token; the user gets an e-mail with the activation code; redeeming the code with the
   /// token pairs the client, whose token status then turns from Inactive to Active (or to Expired when the code
   /// expired first).
   /// </summary>
   public class ClientPairingTokensService
   {
      // Minutes a code stays valid when the request does not say ("expireTimeInMinutes").
      private const int DefaultExpireTimeInMinutes = 5;
      private readonly IDataAccess _dataAccess;
      private readonly FormValidationService _formValidationService;
      private readonly IDateTimeDataAccessWrapper _dateTime = new DateTimeDataAccessWrapper();

      public ClientPairingTokensService(IDataAccess dataAccess, FormValidationService formValidationService)
      {
         _dataAccess = dataAccess;
         _formValidationService = formValidationService;
      }

      public Dictionary<string, string> GetTokenStatus(string orgId, string authorizationToken)
      {
         ValidateOrg(orgId);
         if (string.IsNullOrWhiteSpace(authorizationToken))
            throw new ApiException(ApiError.MissingParameter);
         var device = _dataAccess.GetDeviceByLongToken(orgId, authorizationToken);
         if (device.DeviceId == null)
            throw new ApiException(ApiError.InvalidAuthorizationToken);
         var status = device.IsPaired == 1 ? "Active" : device.ExpireDatetimeUtc < _dateTime.CurrentMillis() ? "Expired" : "Inactive";
         return new Dictionary<string, string> { { "tokenStatus", status } };
      }

      /// <summary>
      /// Body "email" and "machineName" (and optional "expireTimeInMinutes"). A request while the machine's code for
      /// that e-mail is still valid answers the same token and sends no new e-mail; once it expired, the client gets
      /// a new token and code (the data layer makes the code).
      /// </summary>
      public Dictionary<string, string> RequestTokenPair(string orgId, Dictionary<string, string> body, string portalUrl, IEmailService emailService)
      {
         ValidateOrg(orgId);
         body.TryGetValue("email", out var email);
         body.TryGetValue("machineName", out var machineName);
         if (string.IsNullOrWhiteSpace(email) || string.IsNullOrWhiteSpace(machineName))
            throw new ApiException(ApiError.MissingParameter);
         if (!_formValidationService.ValidateEmail(email))
            throw new ApiException(ApiError.InvalidEmail);
         var minutes = DefaultExpireTimeInMinutes;
         if (body.TryGetValue("expireTimeInMinutes", out var minutesText) && (!int.TryParse(minutesText, out minutes) || minutes < 1))
            throw new ApiException(ApiError.InvalidValue);

         var now = _dateTime.CurrentMillis();
         var pending = _dataAccess.GetPairingCodeByFriendlyNameAndEmail(orgId, machineName, email);
         if (pending.LongToken != null && pending.ExpireDatetimeUtc > now)
            return new Dictionary<string, string> { { "authorizationToken", pending.LongToken } };

         var device = new Device
         {
            OrgId = orgId, Fqdn = machineName, FriendlyName = machineName, Owner = email, IsHub = 0,
            LongToken = SecureIdentifier.Instance.CreateToken(), ExpireDatetimeUtc = _dateTime.UnixDateadd("mi", minutes, now)
         };
         device = _dataAccess.InsertDevice(device);
         if (device.ShortCode == null)
            throw new ApiException(ApiError.ClientPairingFailed);

         var link = $"{portalUrl}?orgId={WebUtility.UrlEncode(orgId)}&authCode={WebUtility.UrlEncode(device.ShortCode)}&authToken={WebUtility.UrlEncode(device.LongToken)}";
         var text = $"{Localization.ResourceManager.GetString(ApiError.ClientPairingActivation.ToString())}<br/>{WebUtility.HtmlEncode(device.ShortCode)}<br/><a href=\"{WebUtility.HtmlEncode(link)}\">{WebUtility.HtmlEncode(link)}</a>";
         emailService.SendEmail(email, Localization.ResourceManager.GetString(ApiError.ClientPairingActivationSubject.ToString()),
            string.Format(Localization.ResourceManager.GetString(ApiError.EmailHtmlMessage.ToString()), text));
         return new Dictionary<string, string> { { "authorizationToken", device.LongToken } };
      }

      /// <summary>
      /// Pairs the client of body "authToken" when body "authCode" is its code and has not expired; null when the
      /// code could not be redeemed.
      /// </summary>
      public Device ActivateAuthenticationToken(string orgId, Dictionary<string, string> body)
      {
         var values = new Dictionary<string, string>(body ?? new Dictionary<string, string>(), StringComparer.OrdinalIgnoreCase);
         values.TryGetValue("authCode", out var authCode);
         values.TryGetValue("authToken", out var authToken);
         if (string.IsNullOrWhiteSpace(authCode) || string.IsNullOrWhiteSpace(authToken))
            throw new ApiException(ApiError.MissingParameter);
         ValidateOrg(orgId);
         var device = _dataAccess.GetDeviceByLongToken(orgId, authToken);
         if (device.DeviceId == null || device.ShortCode != authCode.Trim())
            throw new ApiException(ApiError.InvalidActivationToken);
         if (device.IsPaired == 1)
            throw new ApiException(ApiError.TokenActivated);
         var paired = _dataAccess.PairDevice(new Device { OrgId = orgId, ShortCode = device.ShortCode });
         return paired.DeviceId == null ? null : paired;
      }

      private void ValidateOrg(string orgId)
      {
         if (!HelperMethods.ValidateOrgId(_dataAccess, orgId))
            throw new ApiException(ApiError.InvalidOrgId);
      }
   }
}
