using System;
using System.Security.Cryptography;

namespace Intel.Alrovel.Server.BL.Utils
{
   public class SecureIdentifier
   {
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
