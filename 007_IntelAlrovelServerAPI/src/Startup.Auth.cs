/*
 * Builds the OWIN pipeline in order: CORS for any origin, an OAuth server that issues bearer
 * tokens, bearer-token authentication, Web API on a shared HttpConfiguration, then MVC area
 * registration. Middleware runs in registration order, so CORS and token handling see each request
 * before Web API does.
 */
using System;
using System.Web;
using System.Web.Http;
using System.Web.Mvc;
using Intel.Alrovel.Server.BL;
using Intel.Alrovel.Server.BL.Providers;
using Microsoft.Owin;
using Microsoft.Owin.Cors;
using Microsoft.Owin.Security.OAuth;
using Owin;

namespace Intel.Alrovel.Server.API
{
    public class Startup
    {
        /// <summary>
        /// Static so other code can reach the configuration created in Configuration; it stays null
        /// until Configuration has run.
        /// </summary>
        public static HttpConfiguration HttpConfiguration { get; set; }

        public void Configuration(IAppBuilder app)
        {
            app.UseCors(CorsOptions.AllowAll);
            HttpConfiguration = new HttpConfiguration();
            ConfigureOauth(app);
            WebApiConfig.Register(HttpConfiguration);
            app.UseWebApi(HttpConfiguration);
            AreaRegistration.RegisterAllAreas();
        }

        public void ConfigureOauth(IAppBuilder app)
        {
            // Tokens are issued at /1.0/users/auth-tokens and expire one day after issue. Requests
            // to that endpoint over plain HTTP are refused.
            var oauthServerOptions = new OAuthAuthorizationServerOptions()
            {
                AllowInsecureHttp = false,
                TokenEndpointPath = new PathString("/1.0/users/auth-tokens"),
                AccessTokenExpireTimeSpan = TimeSpan.FromDays(1),
                Provider = new AuthorizationServerProvider()
            };

            //token generation
            app.UseOAuthAuthorizationServer(oauthServerOptions);

            //token consumption
            app.UseOAuthBearerAuthentication(new OAuthBearerAuthenticationOptions());
        }
    }
}
