/*
 * Turns on Swagger document generation and the Swagger UI on the global Web API configuration.
 * Descriptions come from the XML documentation file built for this assembly.
 */
using System;
using System.Reflection;
using System.Web;
using System.Web.Http;
using Swashbuckle.Application;

namespace Intel.Alrovel.Server.API
{
    public class SwaggerConfig
    {
        public static void Register()
        {
            var thisAssembly = typeof(SwaggerConfig).Assembly;

            GlobalConfiguration.Configuration
                .EnableSwagger(c => 
                {
                    // The /// summaries on controllers and actions reach the generated document
                    // through this XML file.
                    c.IncludeXmlComments(GetXmlCommentsPath());
                })
                .EnableSwaggerUi(c =>
                {
                });
        }

        protected static string GetXmlCommentsPath()
        {
            // Example: a base directory of "C:\site\" gives
            // "C:\site\\bin\Intel.Alrovel.Server.API.XML".
            return string.Format(@"{0}\bin\Intel.Alrovel.Server.API.XML", AppDomain.CurrentDomain.BaseDirectory);
        }
    }
}
