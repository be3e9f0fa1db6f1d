using System;
using System.Globalization;
using Intel.Alrovel.Server.DA;

namespace Intel.Alrovel.Server.BL.Helpers
{
   public static class HelperMethods
   {
      /// <summary>
      /// Whether the id is a GUID that names an org of the database.
      /// </summary>
      public static bool ValidateOrgId(IData dataAccess, string orgId)
      {
         return Guid.TryParse(orgId, out _) && dataAccess.GetOrgDetailsById(orgId)?.OrgId != null;
      }

      /// <summary>
      /// The two-letter language of the request's culture ("en"), as the data layer's language parameters take it.
      /// </summary>
      public static string GetCurrentCultureString()
      {
         return CultureInfo.CurrentUICulture.TwoLetterISOLanguageName;
      }
   }
}
