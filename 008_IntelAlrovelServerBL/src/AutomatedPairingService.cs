using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using Intel.Alrovel.Server.BL.Helpers;
using Intel.Alrovel.Server.BL.Utils;
using Intel.Alrovel.Server.DA;
using Intel.Alrovel.Server.Model;

namespace Intel.Alrovel.Server.BL
{
   /// <summary>
   /// One-time pairing: an admin makes one-time pairing tokens (OTPs) that expire after some hours; a hub or a
   /// client that presents a valid one is paired at once and gets its long token. Each OTP pairs one device.
   /// </summary>
   public class AutomatedPairingService
   {
      // Upper case letters and digits: the launchers upper-case the OTP they are given.
      private const string OtpCharacters = "ABCDEFGHIJKLMNOPQRSTUVWXYZ0123456789";
      private const int OtpLength = 7;
      private readonly IDataAccess _dataAccess;

      public AutomatedPairingService(IDataAccess dataAccess)
      {
         _dataAccess = dataAccess;
      }

      /// <summary>
      /// Makes body "amount" OTPs valid for body "expireTimeInHours" hours; returns each OTP with its id.
      /// </summary>
      public Dictionary<string, string> GenerateOtpToken(string orgId, Dictionary<string, string> body)
      {
         ValidateOrg(orgId);
         if (!body.TryGetValue("amount", out var amountText) || !int.TryParse(amountText, out var amount) || amount < 1)
            throw new ApiException(ApiError.InvalidValue);
         if (!body.TryGetValue("expireTimeInHours", out var hoursText) || !int.TryParse(hoursText, out var hours) || hours < 1)
            throw new ApiException(ApiError.InvalidValidityHours);
         var tokens = new Dictionary<string, string>();
         while (tokens.Count < amount)
         {
            var otp = CreateOtp();
            if (!tokens.ContainsKey(otp))
               tokens.Add(otp, _dataAccess.RegisterDeviceOtpToken(orgId, otp, hours).ToString());
         }
         return tokens;
      }

      public PaginatedData<OtpTokenModel> GetOtpTokens(string orgId, string sort, bool? ascend, string query, int? page, int? limit)
      {
         ValidateOrg(orgId);
         return _dataAccess.GetOtpTokens(orgId, sort, ascend, query, page, limit);
      }

      public bool DeleteOtpToken(string orgId, string otp)
      {
         if (string.IsNullOrWhiteSpace(otp))
            throw new ApiException(ApiError.InvalidOtpToken);
         return _dataAccess.DeleteOtpToken(orgId, otp);
      }

      /// <summary>
      /// Pairs the hub of body "fqdn" (and "friendlyName", the FQDN when missing) with body "otp".
      /// </summary>
      public Dictionary<string, string> AutomatedHubPairing(string orgId, Dictionary<string, string> body)
      {
         body.TryGetValue("fqdn", out var fqdn);
         if (string.IsNullOrWhiteSpace(fqdn))
            throw new ApiException(ApiError.InvalidFqdn);
         body.TryGetValue("friendlyName", out var friendlyName);
         return Pair(orgId, body, fqdn, string.IsNullOrWhiteSpace(friendlyName) ? fqdn : friendlyName, null, 1);
      }

      /// <summary>
      /// Pairs the client of body "machineName", owned by body "email", with body "otp".
      /// </summary>
      public Dictionary<string, string> AutomatedClientPairing(string orgId, Dictionary<string, string> body)
      {
         body.TryGetValue("machineName", out var machineName);
         if (string.IsNullOrWhiteSpace(machineName))
            throw new ApiException(ApiError.InvalidMachineName);
         body.TryGetValue("email", out var email);
         return Pair(orgId, body, machineName, machineName, email, 0);
      }

      private Dictionary<string, string> Pair(string orgId, Dictionary<string, string> body, string fqdn, string friendlyName, string email, int isHub)
      {
         ValidateOrg(orgId);
         if (!body.TryGetValue("otp", out var otp) || string.IsNullOrWhiteSpace(otp))
            throw new ApiException(ApiError.MissingParameter);
         if (Convert.ToInt32(_dataAccess.VerifyOtpToken(orgId, otp) ?? 0) <= 0)
            throw new ApiException(ApiError.InvalidOtpToken);
         var longToken = SecureIdentifier.Instance.CreateToken();
         var deviceId = _dataAccess.PairOtpDevice(orgId, otp, longToken, fqdn, friendlyName, email, isHub);
         return new Dictionary<string, string> { { "deviceId", deviceId.ToString() }, { "longToken", longToken } };
      }

      private void ValidateOrg(string orgId)
      {
         if (!HelperMethods.ValidateOrgId(_dataAccess, orgId))
            throw new ApiException(ApiError.InvalidOrgId);
      }

      private static string CreateOtp()
      {
         var bytes = new byte[OtpLength];
         using (var rng = RandomNumberGenerator.Create())
            rng.GetBytes(bytes);
         var otp = new char[OtpLength];
         for (var i = 0; i < OtpLength; i++)
            otp[i] = OtpCharacters[bytes[i] % OtpCharacters.Length];
         return new string(otp);
      }
   }
}
