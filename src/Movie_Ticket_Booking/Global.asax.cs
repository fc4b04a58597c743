/*
 * At application start, Web API is configured once through WebApiConfig.Register.
 */
using System.Web;
using System.Web.Http;
using System.Web.Routing;

namespace Movie_Ticket_Booking
{
    public class WebApiApplication : System.Web.HttpApplication
    {
        protected void Application_Start()
        {
            GlobalConfiguration.Configure(WebApiConfig.Register);
        }
    }
}
