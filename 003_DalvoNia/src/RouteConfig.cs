/*
 * Sets up MVC routing: .axd handler requests skip routing, and other paths map to
 * controller/action/id, so a bare "/" resolves to Home.Index with no id.
 */
using System;
using System.Web;
using System.Web.Mvc;
using System.Web.Routing;

namespace DalvoNia
{
    public class RouteConfig
    {
        public static void RegisterRoutes(RouteCollection routes)
        {
            routes.IgnoreRoute("{resource}.axd/{*pathInfo}");

            routes.MapRoute(
                name: "Default",
                url: "{controller}/{action}/{id}",
                defaults: new { controller = "Home", action = "Index", id = UrlParameter.Optional }
            );

        }
    }
}
