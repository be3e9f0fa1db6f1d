namespace Intel.Alrovel.Server.BL.Helpers
{
   // The module keys that AuthorizationAttribute checks: the permission table's permission_key_name.

   public static class APIPermissions
   {
      public const string DeviceManagement = "DeviceManagement";
      public const string ServerManagement = "ServerManagement";
   }

   public static class PermEntity
   {
      public const string DeviceManagement = "DeviceManagement";
      public const string ServerManagement = "ServerManagement";
   }

   public static class ManagementType
   {
      public const string DeviceManagement = "DeviceManagement";
   }

   /// <summary>
   /// Controllers name these keys APIConstants.Roles.*, a class, beside the namespace BL.Models.BLConstants.APIConstants
   /// (HubType) that they import.
   /// </summary>
   public static class APIConstants
   {
      public static class Roles
      {
         public const string DevicePairingManagement = "DevicePairingManagement";
         public const string ServerManagement = "ServerManagement";
      }
   }
}
