namespace Intel.Alrovel.Server.BL.Utils
{
   /// <summary>
   /// The API versions that controllers declare.
   /// </summary>
   public static class ApiVersionValues
   {
      public const string VERSION_1_0_STRING = "1.0";
   }
}
