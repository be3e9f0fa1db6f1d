using Intel.Alrovel.Server.API.FilterAttributes;
using Microsoft.Web.Http.Versioning;
using System.Net.Http.Formatting;
using System.Web.Http;

namespace Intel.Alrovel.Server.API
{
    public static class WebApiConfig
    {
        private static void SetupVersioning(ApiVersioningOptions options)
        {
            // Adds the supported and deprecated API versions to response headers.
            options.ReportApiVersions = true;
        }
    }
}
