/*
 * Sets up Web API by adding two filters that run on every API action, then routing
 * api/controller/action/id with id optional.
 */
using System.Web.Http;
using DalvoNia.Filters;

namespace DalvoNia
{
	public static class WebApiConfig
	{
		public static void Register(HttpConfiguration config)
		{
			config.Filters.Add(new ApiSecurityFilter());
			config.Filters.Add(new ApiTrackerFilter());

			// Web API 路由
			config.Routes.MapHttpRoute(
				name: "DefaultApi",
				routeTemplate: "api/{controller}/{action}/{id}",
				defaults: new { id = RouteParameter.Optional }
			);
		}
	}
}
