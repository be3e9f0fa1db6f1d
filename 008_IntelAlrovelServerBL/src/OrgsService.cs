using System.Threading.Tasks;
using Intel.Alrovel.Server.DA;
using Intel.Alrovel.Server.Model;

namespace Intel.Alrovel.Server.BL
{
   /// <summary>
   /// The organizations; OrgOnPremService is the on-premises one.
   /// </summary>
   public abstract class OrgsService
   {
      protected readonly IDataAccess DataAccess;
      protected readonly AuthService AuthService;
      protected readonly FormValidationService FormValidationService;

      protected OrgsService(IDataAccess dataAccess, AuthService authService, FormValidationService formValidationService)
      {
         DataAccess = dataAccess;
         AuthService = authService;
         FormValidationService = formValidationService;
      }

      public async Task<Org> GetOrgAsync(string id)
      {
         var org = await DataAccess.GetOrgDetailsByIdAsync(id);
         if (org?.OrgId == null)
            throw new ApiException(ApiError.OrgDoesNotExists);
         return org;
      }
   }

   public class OrgOnPremService : OrgsService
   {
      public OrgOnPremService(IDataAccess dataAccess, AuthService authService, FormValidationService formValidationService)
         : base(dataAccess, authService, formValidationService)
      {
      }
   }
}
