/*
 * Holds the LUIS application id and subscription key as compile-time constants.
 */
using System.Web;

namespace StandaloneBot
{
    public class Constants
    {
        public const string LUIS_APP_ID = "YOUR_LUIS_APP_ID";
        public const string LUIS_SUBSCRIPTION_KEY = "YOUR_LUIS_SUBSCRIPTION_KEY";
    }
}
