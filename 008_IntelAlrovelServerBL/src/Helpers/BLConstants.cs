using System.Text.RegularExpressions;

namespace Intel.Alrovel.Server.BL.Helpers
{
   public static class BLConstants
   {
      public static class HelpersConstants
      {
         /// <summary>A hub's pairing short code: six digits.</summary>
         public static readonly Regex ShortCodeRegex = new Regex(@"^\d{6}$");
      }

      /// <summary>
      /// The appSettings keys of the Active Directory connection (AppSettingSerializer reads them).
      /// </summary>
      public static class ActiveDirectoryConfigKeys
      {
         public const string Server = "ActiveDirectoryServer";
         public const string GlobalCatalog = "ActiveDirectoryGlobalCatalog";
         public const string Username = "ActiveDirectoryUsername";
         public const string Password = "ActiveDirectoryPassword";
         public const string UseSsl = "ActiveDirectoryUseSsl";
      }
   }
}
