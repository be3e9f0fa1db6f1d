using System;
using System.Security.Claims;
using System.Threading.Tasks;
using Intel.Alrovel.Server.BL.Utils;
using Intel.Alrovel.Server.Globalization;
using Intel.Alrovel.Server.Model;
using Microsoft.Owin.Security.OAuth;

namespace Intel.Alrovel.Server.BL.Providers
{
   /// <summary>
   /// The token endpoint's provider: any client may ask; a user gets a token for a right e-mail and password when
   /// the account is verified and not locked. The token carries the user's id ("id"), e-mail (name), org ("orgId")
   /// and roles.
   /// </summary>
   public class AuthorizationServerProvider : OAuthAuthorizationServerProvider
   {
      public override Task ValidateClientAuthentication(OAuthValidateClientAuthenticationContext context)
      {
         context.Validated();
         return Task.FromResult(0);
      }

      public override Task GrantResourceOwnerCredentials(OAuthGrantResourceOwnerCredentialsContext context)
      {
         var dataAccess = DataAccessProvider.GetDataAccess();
         var user = string.IsNullOrWhiteSpace(context.UserName) ? null : dataAccess.GetUser(context.UserName);
         if (user == null)
            return Refuse(context, ApiError.InvalidCredentials);
         if (user.LockStatus || dataAccess.GetMinutesLockedFromUser(user.Email) > 0)
            return Refuse(context, ApiError.UserIsLockout);
         if (!PasswordHasher.VerifyHashedPassword(user.Password, context.Password))
            return Refuse(context, ApiError.InvalidCredentials);
         if (!user.EmailConfirmed)
            return Refuse(context, ApiError.UserNotVerified);

         var identity = new ClaimsIdentity("Bearer");
         identity.AddClaim(new Claim("id", user.Id));
         identity.AddClaim(new Claim(ClaimTypes.Name, user.Email));
         identity.AddClaim(new Claim("orgId", user.OrgId ?? ""));
         foreach (var role in dataAccess.GetUserRoles(Guid.Parse(user.Id)))
            identity.AddClaim(new Claim(ClaimTypes.Role, role.RoleName ?? ""));
         context.Validated(identity);
         return Task.FromResult(0);
      }

      private static Task Refuse(OAuthGrantResourceOwnerCredentialsContext context, ApiError error)
      {
         context.SetError("invalid_grant", Localization.ResourceManager.GetString(error.ToString()));
         return Task.FromResult(0);
      }
   }
}
