using System;
using System.Collections.Generic;
using System.Configuration;
using System.Linq;
using System.Net.Http;
using System.Security.Claims;
using System.Threading;
using System.Threading.Tasks;
using System.Web.Http.Controllers;
using System.Web.Http.Filters;
using Intel.Alrovel.Server.BL.Helpers;
using Intel.Alrovel.Server.BL.Providers;
using Intel.Alrovel.Server.DA;
using Intel.Alrovel.Server.Model;

namespace Intel.Alrovel.Server.BL.AuthFilters
{
   /// <summary>
   /// Decides whether a call may reach its action. AuthLevel.None lets everyone through. The device levels (Device,
   /// UserToken, ModuleList, ClientOrMod, Partner) need the "Token" header of an enabled device of the route's org;
   /// APIKey (ServiceLevel) needs the "ApiKey" header with the appSettings "apiKey" value. Every other level needs a
   /// signed-in user (bearer token with an "id" claim) of the route's org, or one whose roles grant OrganizationManagement
   /// (who sees every org); Composite also takes a device. When modules are named, the user's roles in the user's org
   /// must grant one of them at its level or above. A caller that is not known answers 401 (Unauthorized), one without
   /// the right 403 (Forbidden).
   /// </summary>
   [AttributeUsage(AttributeTargets.Class | AttributeTargets.Method, AllowMultiple = true)]
   public class AuthorizationAttribute : AuthorizationFilterAttribute
   {
      private static readonly AuthLevel[] DeviceLevels = { AuthLevel.Device, AuthLevel.UserToken, AuthLevel.ModuleList, AuthLevel.ClientOrMod, AuthLevel.Partner };
      private static readonly List<Permission> OrgManagement = new List<Permission> { new Permission("OrganizationManagement", PermLevel.Read) };

      public AuthLevel[] AuthLevels { get; }
      public string[] Modules { get; }
      public PermLevel[] PermissionLevels { get; }

      public AuthorizationAttribute(AuthLevel authLevel, string modules = null, PermLevel permissionLevel = PermLevel.None)
         : this(new[] { authLevel }, modules == null ? new string[0] : new[] { modules }, new[] { permissionLevel })
      {
      }

      public AuthorizationAttribute(AuthLevel authLevel, string[] modules, PermLevel[] permissionLevel)
         : this(new[] { authLevel }, modules, permissionLevel)
      {
      }

      public AuthorizationAttribute(AuthLevel[] authLevel, string modules = null, PermLevel permissionLevel = PermLevel.None)
         : this(authLevel, modules == null ? new string[0] : new[] { modules }, new[] { permissionLevel })
      {
      }

      private AuthorizationAttribute(AuthLevel[] authLevels, string[] modules, PermLevel[] permissionLevels)
      {
         AuthLevels = authLevels;
         Modules = modules ?? new string[0];
         PermissionLevels = permissionLevels ?? new PermLevel[0];
      }

      public override Task OnAuthorizationAsync(HttpActionContext actionContext, CancellationToken cancellationToken)
      {
         var request = actionContext.Request;
         if (AuthLevels.Contains(AuthLevel.None) || AuthLevels.Contains(AuthLevel.APIKey) && HasApiKey(request))
            return Task.FromResult(0);
         actionContext.ControllerContext.RouteData.Values.TryGetValue("orgId", out var routeOrg);
         var orgId = routeOrg as string;
         var error = ApiError.Unauthorized;
         using (var dataAccess = DataAccessProvider.GetDataAccess())
         {
            var user = actionContext.RequestContext.Principal as ClaimsPrincipal;
            var userId = user?.FindFirst("id")?.Value;
            var deviceAllowed = AuthLevels.Any(l => DeviceLevels.Contains(l) || l == AuthLevel.Composite);
            var userAllowed = AuthLevels.Any(l => !DeviceLevels.Contains(l) && l != AuthLevel.APIKey);
            if (userAllowed && userId != null)
            {
               var userOrg = user.FindFirst("orgId")?.Value;
               if ((orgId == null || userOrg == orgId || HasPermission(dataAccess, userOrg, userId, OrgManagement))
                   && (Modules.Length == 0 || HasPermission(dataAccess, userOrg, userId, Required())))
                  return Task.FromResult(0);
               error = ApiError.Forbidden;
            }
            else if (deviceAllowed && orgId != null && request.Headers.TryGetValues("Token", out var tokens))
            {
               var device = dataAccess.GetDeviceByLongToken(orgId, tokens.First());
               if (device?.DeviceId != null && device.IsEnabled != false)
                  return Task.FromResult(0);
            }
         }
         actionContext.Response = ResponseHelper.CreateResponseWithMessage(request, error);
         return Task.FromResult(0);
      }

      private static bool HasApiKey(HttpRequestMessage request)
      {
         var key = ConfigurationManager.AppSettings["apiKey"];
         return !string.IsNullOrEmpty(key) && request.Headers.TryGetValues("ApiKey", out var keys) && keys.First() == key;
      }

      private List<Permission> Required() =>
         Modules.Select((module, i) => new Permission(module, i < PermissionLevels.Length ? PermissionLevels[i] : PermLevel.None)).ToList();

      /// <summary>
      /// Whether one of the user's roles in the org grants one of the required modules at (or above) its level.
      /// </summary>
      private static bool HasPermission(IDataAccess dataAccess, string orgId, string userId, List<Permission> required)
      {
         var language = HelperMethods.GetCurrentCultureString();
         var granted = new List<Permission>();
         foreach (var role in dataAccess.GetUserRoles(Guid.Parse(userId)))
            granted.AddRange(dataAccess.GetPermissionsList(orgId, role.RoleId, language));
         return granted.Any(permission => permission.CompareList(required));
      }
   }
}
