namespace Intel.Alrovel.Server.BL.Models.BLConstants.APIConstants
{
   /// <summary>
   /// Module keys that AuthorizationAttribute checks.
   /// </summary>
   public static class Roles
   {
      public const string DevicePairingManagement = "DevicePairingManagement";
      public const string ServerManagement = "ServerManagement";
   }

   /// <summary>
   /// A device's is_hub value.
   /// </summary>
   public enum HubType
   {
      OnPremHub = 1
   }
}
