/*
 * On application start, passes the global HttpConfiguration to WebApiConfig.Register, which sets
 * JSON options and routes.
 */
using System.Web.Http;

namespace StandaloneBot
{
    public class WebApiApplication : System.Web.HttpApplication
    {
        protected void Application_Start()
        {
            // Register Web API configurations
            GlobalConfiguration.Configure(WebApiConfig.Register);
        }
    }
}
