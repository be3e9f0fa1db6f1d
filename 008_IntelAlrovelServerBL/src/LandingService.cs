using Intel.Alrovel.Server.BL.Helpers;
using Intel.Alrovel.Server.DA;
using Intel.Alrovel.Server.Model;

namespace Intel.Alrovel.Server.BL
{
   /// <summary>
   /// The client URI that a landing page offers: it registers the client with the org on this server.
   /// </summary>
   public class LandingService
   {
      private readonly IDataAccess _dataAccess;
      private readonly FormValidationService _validationService;

      public LandingService(IDataAccess dataAccess, FormValidationService validationService)
      {
         _dataAccess = dataAccess;
         _validationService = validationService;
      }

      public string GetLandingUri(string baseUrl, string orgId)
      {
         if (!HelperMethods.ValidateOrgId(_dataAccess, orgId))
            throw new ApiException(ApiError.InvalidOrgID);
         return $"intelunite-client:register?ORGID={orgId}&SERVERURL={baseUrl}";
      }
   }
}
