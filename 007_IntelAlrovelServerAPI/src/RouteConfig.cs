/*
 * Sets up MVC routing. Requests for .axd resources are left to their own handlers, attribute
 * routes are mapped, and then a conventional version/controller/action/id route is added with
 * Index as its default action.
 */
using System.Web.Mvc;
using System.Web.Routing;

namespace Intel.Alrovel.Server.API
{
    public class RouteConfig
    {
        public static void RegisterRoutes(RouteCollection routes)
        {
            routes.IgnoreRoute("{resource}.axd/{*pathInfo}");
            // Routes match in the order they are added, so attribute routes are tried before the
            // Default route.
            routes.MapMvcAttributeRoutes();
            routes.MapRoute(
                name: "Default",
                url: "{version:apiVersion}/{controller}/{action}/{id}",
                defaults: new { action = "Index", id = UrlParameter.Optional }
            );
        }
    }
}
