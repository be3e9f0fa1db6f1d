/*
 * Registers the HelpPage MVC area with a Help/{action}/{apiId} route that defaults to Help/Index.
 * It then applies the help page settings to the application's shared Web API configuration.
 */
using System.Web.Http;
using System.Web.Mvc;

namespace Intel.Alrovel.Server.API.Areas.HelpPage
{
    public class HelpPageAreaRegistration : AreaRegistration
    {
        public override string AreaName
        {
            get
            {
                return "HelpPage";
            }
        }

        public override void RegisterArea(AreaRegistrationContext context)
        {
            context.MapRoute(
                "HelpPage_Default",
                "Help/{action}/{apiId}",
                new { controller = "Help", action = "Index", apiId = UrlParameter.Optional });

            // This runs inside area registration, so the HttpContext that HelpPageConfig needs for
            // MapPath is reached from here.
            HelpPageConfig.Register(Startup.HttpConfiguration);
        }
    }
}
