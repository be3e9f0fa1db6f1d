using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Security.Claims;
using System.Threading.Tasks;
using Intel.Alrovel.Server.BL.Helpers;
using Intel.Alrovel.Server.BL.Utils;
using Intel.Alrovel.Server.DA;
using Intel.Alrovel.Server.Model;
using Newtonsoft.Json.Linq;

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

      /// <summary>
      /// The orgs that the user (id or e-mail) sees, each with the user's level of OrganizationManagement.
      /// </summary>
      public Task<PaginatedData<Org>> GetOrgsAsync(string identity, string sort, bool? ascend, string query, int? page, int? limit)
      {
         return DataAccess.GetOrgsAsync(identity, sort, ascend, query, page, limit);
      }

      /// <summary>
      /// The org, with the signed-in caller's level of OrganizationManagement as GetOrgsAsync gives it.
      /// </summary>
      public async Task<Org> GetOrgAsync(string id)
      {
         var org = await DataAccess.GetOrgDetailsByIdAsync(id);
         if (org?.OrgId == null)
            throw new ApiException(ApiError.OrgDoesNotExists);
         var caller = ClaimsPrincipal.Current?.FindFirst("id")?.Value;
         org.OrgManagementPermissionLevel = (await DataAccess.GetOrgsAsync(caller)).Records.FirstOrDefault(o => o.OrgId == id)?.OrgManagementPermissionLevel ?? 0;
         return org;
      }

      /// <summary>
      /// Creates the org named in the body ("name", "description") with its tree roots, default configurations and an
      /// Administrator role that grants every permission but OrganizationManagement (which sees every org); returns the
      /// new org's id.
      /// </summary>
      public string CreateOrg(Dictionary<string, string> body, Dictionary<string, IEnumerable<string>> headers, RoleServices roleServices)
      {
         string name = null, description = null;
         body?.TryGetValue("name", out name);
         body?.TryGetValue("description", out description);
         if (string.IsNullOrWhiteSpace(name) && string.IsNullOrWhiteSpace(description))
            throw new ApiException(ApiError.OrgMissingNameAndDescriptionParameters);
         if (string.IsNullOrWhiteSpace(name))
            throw new ApiException(ApiError.OrgMissingNameParamenter);
         if (string.IsNullOrWhiteSpace(description))
            throw new ApiException(ApiError.OrgMissingDescriptionParameter);
         if (DataAccess.GetOrgDetailsByName(name.Trim()) != null)
            throw new ApiException(ApiError.OrgDuplicated);

         var orgId = SecureIdentifier.CreateSecureGuid();
         if (!DataAccess.CreateOrg(orgId, name.Trim(), description.Trim(), "Default hub configuration", "Default client configuration", false))
            throw new ApiException(ApiError.OrgNotCreated);

         var roleId = SecureIdentifier.CreateSecureGuid().ToString();
         roleServices.RegisterRole(orgId.ToString(), roleId, "Administrator");
         var permissions = roleServices.GetExistingPermissionList(orgId.ToString(), HelperMethods.GetCurrentCultureString(), null, null, null, null, null).Records
            .Where(p => p.Key != "OrganizationManagement").Select(p => new Permission(p.Key, PermLevel.Write));
         roleServices.UpdateRole(orgId.ToString(), roleId, null, JArray.FromObject(permissions));
         return orgId.ToString();
      }

      /// <summary>
      /// Renames the org or changes its description (a value the body leaves out stays).
      /// </summary>
      public bool UpdateOrg(string id, Dictionary<string, string> body)
      {
         string name = null, description = null;
         body?.TryGetValue("name", out name);
         body?.TryGetValue("description", out description);
         if (DataAccess.GetOrgDetailsById(id)?.OrgId == null)
            throw new ApiException(ApiError.OrgDoesNotExists);
         var sameName = string.IsNullOrWhiteSpace(name) ? null : DataAccess.GetOrgDetailsByName(name.Trim());
         if (sameName != null && sameName.OrgId != id)
            throw new ApiException(ApiError.OrgDuplicated);
         return DataAccess.UpdateOrg(id, name?.Trim(), description?.Trim());
      }

      /// <summary>
      /// Deletes the org and everything it holds; the default org stays.
      /// </summary>
      public bool DeleteOrg(string id)
      {
         return DataAccess.DeleteOrg(id);
      }

      /// <summary>
      /// Starts the org's free trial, once, and sends the customer the details they gave.
      /// </summary>
      public abstract Task StartFreeTrialAsync(string id, FreeTrialCustomerInfo body, IEmailService emailService);
   }

   public class OrgOnPremService : OrgsService
   {
      public OrgOnPremService(IDataAccess dataAccess, AuthService authService, FormValidationService formValidationService)
         : base(dataAccess, authService, formValidationService)
      {
      }

      public override async Task StartFreeTrialAsync(string id, FreeTrialCustomerInfo body, IEmailService emailService)
      {
         if (string.IsNullOrWhiteSpace(body?.Email))
            throw new ApiException(ApiError.MissingParameter);
         var org = await GetOrgAsync(id);
         if (!org.IsFreeTrialAvailable || !await DataAccess.UpdateOrgFreeTrialStatusAsync(id, false))
            throw new ApiException(ApiError.FreeTrialSubscriptionNotCreated);
         var details = new[] { body.Name, body.JobTitle, body.CompanyName, body.CompanySize, body.Country, body.HearAboutUs, body.Comments };
         await emailService.SendEmailAsync(body.Email, org.OrgName + ": free trial",
            string.Join("<br/>", details.Where(d => !string.IsNullOrWhiteSpace(d)).Select(WebUtility.HtmlEncode)));
      }
   }
}
