using System;
using System.Security.Cryptography;

namespace Intel.Alrovel.Server.BL.Utils
{
   public class SecureIdentifier
   {
      public static SecureIdentifier Instance { get; } = new SecureIdentifier();

      /// <summary>
      /// A device's long token: 32 bytes of the cryptographic random generator, base64url without padding.
      /// </summary>
      public string CreateToken()
      {
         var bytes = new byte[32];
         using (var rng = RandomNumberGenerator.Create())
            rng.GetBytes(bytes);
         return Convert.ToBase64String(bytes).TrimEnd('=').Replace('+', '-').Replace('/', '_');
      }

      /// <summary>
      /// A random (version 4) GUID whose bytes come from the cryptographic random generator.
      /// </summary>
      public static Guid CreateSecureGuid()
      {
         var bytes = new byte[16];
         using (var rng = RandomNumberGenerator.Create())
            rng.GetBytes(bytes);
         bytes[7] = (byte)((bytes[7] & 0x0F) | 0x40);
         bytes[8] = (byte)((bytes[8] & 0x3F) | 0x80);
         return new Guid(bytes);
      }
   }
}
