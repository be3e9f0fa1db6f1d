using Microsoft.Owin.Security.OAuth;

namespace Intel.Alrovel.Server.BL.Providers
{
   /// <summary>
   /// The token endpoint's provider.
   /// </summary>
   public class AuthorizationServerProvider : OAuthAuthorizationServerProvider
   {
   }
}
