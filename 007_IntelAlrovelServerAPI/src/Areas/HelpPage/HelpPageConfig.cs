/*
 * Points Web API help generation at the XML documentation file in the site's bin folder. It also
 * registers a fixed text sample for application/bson responses.
 */
using System.Net.Http.Headers;
using System.Web;
using System.Web.Http;
using Intel.Alrovel.Server.API.Areas.HelpPage.Models;

namespace Intel.Alrovel.Server.API.Areas.HelpPage
{
    public static class HelpPageConfig
    {
        public static void Register(HttpConfiguration config)
        {
            // If HttpContext.Current is null, this line throws before anything is configured.
            config.SetDocumentationProvider(new XmlDocumentationProvider(HttpContext.Current.Server.MapPath("~/bin/Intel.Alrovel.Server.API.xml")));

            config.SetSampleForMediaType(
                    new TextSample("Binary JSON content. See http://bsonspec.org for details."),
                    new MediaTypeHeaderValue("application/bson"));
        }
    }
}
