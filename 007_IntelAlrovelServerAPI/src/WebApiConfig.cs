/*
 * Configures Web API in three steps: it turns on API versioning with version reporting, maps
 * attribute routes through a resolver that knows the apiVersion constraint, and adds a BSON
 * formatter.
 */
using Intel.Alrovel.Server.API.FilterAttributes;
using Microsoft.Web.Http.Routing;
using Microsoft.Web.Http.Versioning;
using System.Net.Http.Formatting;
using System.Web.Http;
using System.Web.Http.Routing;

namespace Intel.Alrovel.Server.API
{
    public static class WebApiConfig
    {
        public static void Register(HttpConfiguration config)
        {
            config.AddApiVersioning(SetupVersioning);
            // Every route is an attribute route whose first segment is {version:apiVersion}.
            var constraintResolver = new DefaultInlineConstraintResolver();
            // The key "apiVersion" must match the constraint name in route templates such as
            // "{version:apiVersion}/{orgId}/ad-ous/{parentOu}"; without this entry, those
            // templates cannot be resolved.
            constraintResolver.ConstraintMap.Add("apiVersion", typeof(ApiVersionRouteConstraint));
            config.MapHttpAttributeRoutes(constraintResolver);
            // BSON is added after the default formatters, so JSON and XML keep priority and BSON
            // is used when a client asks for application/bson.
            config.Formatters.Add(new BsonMediaTypeFormatter());
        }

        private static void SetupVersioning(ApiVersioningOptions options)
        {
            // Responses then carry headers listing the supported and deprecated API versions.
            options.ReportApiVersions = true;
        }
    }
}
