using System.Globalization;

namespace Intel.Alrovel.Server.BL.Helpers
{
   public static class HelperMethods
   {
      /// <summary>
      /// The two-letter language of the request's culture ("en"), as the data layer's language parameters take it.
      /// </summary>
      public static string GetCurrentCultureString()
      {
         return CultureInfo.CurrentUICulture.TwoLetterISOLanguageName;
      }
   }
}
