using System;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using Intel.Alrovel.Server.DA;
using Intel.Alrovel.Server.Model;

namespace Intel.Alrovel.Server.BL
{
   /// <summary>
   /// Tells a hub whether a client that presents an e-mail, a nonce and a hash is a paired client of that user: the
   /// hash must be the SHA-256 (hex) of one of the user's client tokens followed by the nonce, so the token itself
   /// never travels.
   /// </summary>
   public class ValidClientsService
   {
      private readonly IDataAccess _dataAccess;

      public ValidClientsService(IDataAccess dataAccess)
      {
         _dataAccess = dataAccess;
      }

      public ValidClientResponseModel IsValidClient(string orgId, string email, string nonce, string token)
      {
         var valid = _dataAccess.GetTokensByEmail(orgId, email)
            .Any(t => t.LongToken != null && string.Equals(HashSha256(t.LongToken + nonce), token, StringComparison.OrdinalIgnoreCase));
         return new ValidClientResponseModel { IsVerifiedClient = valid };
      }

      private static string HashSha256(string value)
      {
         using (var sha = SHA256.Create())
            return string.Concat(sha.ComputeHash(Encoding.UTF8.GetBytes(value)).Select(b => b.ToString("x2")));
      }
   }
}
