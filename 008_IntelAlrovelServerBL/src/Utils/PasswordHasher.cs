using System;
using System.Security.Cryptography;

namespace Intel.Alrovel.Server.BL.Utils
{
   /// <summary>
   /// Password hashes in the ASP.NET Identity (v2) format that the user table's password_hash holds: base64 of a
   /// zero byte, a 16-byte salt and the 32-byte PBKDF2 (HMAC-SHA1, 1000 iterations) of the password.
   /// </summary>
   public static class PasswordHasher
   {
      public static string HashPassword(string password)
      {
         using (var pbkdf2 = new Rfc2898DeriveBytes(password, 16, 1000))
         {
            var hash = new byte[49];
            Buffer.BlockCopy(pbkdf2.Salt, 0, hash, 1, 16);
            Buffer.BlockCopy(pbkdf2.GetBytes(32), 0, hash, 17, 32);
            return Convert.ToBase64String(hash);
         }
      }

      public static bool VerifyHashedPassword(string hashedPassword, string password)
      {
         if (string.IsNullOrEmpty(hashedPassword) || password == null)
            return false;
         byte[] hash;
         try
         {
            hash = Convert.FromBase64String(hashedPassword);
         }
         catch (FormatException)
         {
            return false;
         }
         if (hash.Length != 49 || hash[0] != 0)
            return false;
         var salt = new byte[16];
         Buffer.BlockCopy(hash, 1, salt, 0, 16);
         using (var pbkdf2 = new Rfc2898DeriveBytes(password, salt, 1000))
         {
            var derived = pbkdf2.GetBytes(32);
            var diff = 0;
            for (var i = 0; i < 32; i++)
               diff |= derived[i] ^ hash[17 + i];
            return diff == 0;
         }
      }
   }
}
