using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Web.Http.Controllers;
using System.Web.Http.Filters;
using Intel.Alrovel.Server.BL.Helpers;
using Intel.Alrovel.Server.Model;

namespace Intel.Alrovel.Server.BL.AuthFilters
{
   /// <summary>
   /// Decides whether a call may reach its action: AuthLevel.None lets everyone through; any other level is refused
   /// with 401 (Unauthorized).
   /// </summary>
   [AttributeUsage(AttributeTargets.Class | AttributeTargets.Method, AllowMultiple = true)]
   public class AuthorizationAttribute : AuthorizationFilterAttribute
   {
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
         if (!AuthLevels.Contains(AuthLevel.None))
            actionContext.Response = ResponseHelper.CreateResponseWithMessage(actionContext.Request, ApiError.Unauthorized);
         return Task.FromResult(0);
      }
   }
}
