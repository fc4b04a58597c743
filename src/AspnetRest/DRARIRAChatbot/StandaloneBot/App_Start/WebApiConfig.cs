/*
 * Configures ASP.NET Web API at startup. JSON from the HTTP formatter and from any JsonConvert
 * call that omits its own settings both use camelCase property names and indented output, and both
 * skip null properties. Attribute routes are then mapped ahead of the conventional
 * api/{controller}/{id} route.
 */
namespace StandaloneBot
{
    using Newtonsoft.Json;
    using Newtonsoft.Json.Serialization;
    using System.Web.Http;


    public static class WebApiConfig
    {
        /// <param name="config">HttpConfiguration</param>
        public static void Register(HttpConfiguration config)
        {
            // Json settings
            config.Formatters.JsonFormatter.SerializerSettings.NullValueHandling = NullValueHandling.Ignore;
            config.Formatters.JsonFormatter.SerializerSettings.ContractResolver = new CamelCasePropertyNamesContractResolver();
            config.Formatters.JsonFormatter.SerializerSettings.Formatting = Formatting.Indented;
            // These are process-wide defaults, so JsonConvert.SerializeObject calls elsewhere
            // match the HTTP output. A call that passes a Formatting value, as DataAccess does,
            // overrides the indentation.
            JsonConvert.DefaultSettings = () => new JsonSerializerSettings()
            {
                ContractResolver = new CamelCasePropertyNamesContractResolver(),
                Formatting = Newtonsoft.Json.Formatting.Indented,
                NullValueHandling = NullValueHandling.Ignore,
            };

            // Web API routes
            config.MapHttpAttributeRoutes();

            // Because id is optional, api/Messages with no id reaches MessagesController.
            config.Routes.MapHttpRoute(
                name: "DefaultApi",
                routeTemplate: "api/{controller}/{id}",
                defaults: new{ id = RouteParameter.Optional}
            );
        }
    }
}
