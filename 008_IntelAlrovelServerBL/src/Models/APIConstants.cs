namespace Intel.Alrovel.Server.BL.Models.BLConstants.APIConstants
{
   /// <summary>
   /// A device's is_hub value.
   /// </summary>
   public enum HubType
   {
      OnPremHub = 1
   }
}
