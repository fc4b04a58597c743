/*
 * Serves as the Bot Framework endpoint for POST api/Messages, accepting only requests that pass
 * BotAuthentication. A message activity first gets a typing indicator sent back, then goes to the
 * Bot Builder conversation machinery, with a DRARIRALuisDialog supplied as the root dialog. Every
 * other activity type goes to HandleSystemMessageAsync, which replies only to conversation
 * updates, with a fixed greeting. When nothing throws, the HTTP answer is 200 OK.
 */
using System;
using System.Threading.Tasks;
using System.Net;
using System.Net.Http;
using System.Web.Http;
using Microsoft.Bot.Connector;
using Microsoft.Bot.Builder.Dialogs;
using StandaloneBot.Dialogs;

namespace StandaloneBot
{
    [BotAuthentication]
    public class MessagesController : ApiController
    {
        /// <summary>
        /// POST: api/Messages
        /// Receive a message from a user and reply to it
        /// </summary>
        public async Task<HttpResponseMessage> Post([FromBody] Activity activity)
        {
            if (activity.Type == ActivityTypes.Message)
            {
                // Replies are posted to the channel's ServiceUrl rather than returned in the HTTP
                // response.
                var connector = new ConnectorClient(new Uri(activity.ServiceUrl));
                // send a typing indicator.  
                Activity typingIndicatorActivity = activity.CreateReply();
                typingIndicatorActivity.Type = ActivityTypes.Typing;
                // This call is awaited before the dialog runs, so the indicator is sent before any
                // dialog reply.
                await connector.Conversations.ReplyToActivityAsync(typingIndicatorActivity);

                await Conversation.SendAsync(activity, () => new DRARIRALuisDialog(activity));
            }
            else
            {
                await HandleSystemMessageAsync(activity);
            }
            var response = Request.CreateResponse(HttpStatusCode.OK);
            return response;
        }

        private async Task<Activity> HandleSystemMessageAsync(Activity message)
        {
            if (message.Type == ActivityTypes.DeleteUserData)
            {
            }
            else if (message.Type == ActivityTypes.ConversationUpdate)
            {
                // A conversation update gets the greeting as a reply to that update.
                var connector = new ConnectorClient(new Uri(message.ServiceUrl));
                Activity reply = message.CreateReply();
                reply.Text = "Hello user how are you?";

                await connector.Conversations.ReplyToActivityAsync(reply);
            }
            else if (message.Type == ActivityTypes.ContactRelationUpdate)
            {
            }
            else if (message.Type == ActivityTypes.Typing)
            {
            }
            else if (message.Type == ActivityTypes.Ping)
            {
            }

            return null;
        }
    }
}
