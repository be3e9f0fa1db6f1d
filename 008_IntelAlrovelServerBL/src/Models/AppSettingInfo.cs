namespace Intel.Alrovel.Server.BL.Models
{
   /// <summary>
   /// Names one setting of the server's appSettings.
   /// </summary>
   public class AppSettingInfo
   {
      public string keyName { get; set; }
   }
}
