/*
 * Receives Bot Framework activities over HTTP and routes them by type. User messages go to the Bot
 * Builder conversation runtime, which runs the LUIS dialog. Member-join updates produce a welcome
 * reply for each new member, and all other types are ignored. Every request, whatever its type, is
 * answered with 200 OK.
 */
using System;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using System.Web.Http;
using Autofac;
using Microsoft.Bot.Builder.Dialogs;
using Microsoft.Bot.Builder.Dialogs.Internals;
using Microsoft.Bot.Connector;
using Movie_Ticket_Booking.Dialogs;

namespace Movie_Ticket_Booking
{
    /// <summary>
    /// Incoming requests must pass Bot Framework token validation before Post runs.
    /// </summary>
    [BotAuthentication]
    public class MessagesController : ApiController
    {
        /// <summary>
        /// POST: api/Messages
        /// Receive a message from a user and reply to it
        /// </summary>
        public async Task<HttpResponseMessage> Post([FromBody]Activity activity)
        {
            switch (activity.Type)
            {
                case ActivityTypes.Message:
                    // The factory builds a new LUISRootIndent only when the conversation has no
                    // saved dialog stack; otherwise the stored dialog resumes.
                    await Conversation.SendAsync(activity, () => new LUISRootIndent());
                    break;
                case ActivityTypes.ConversationUpdate:
                    IConversationUpdateActivity update = activity;
                    // The scope supplies a connector client tied to this activity's service
                    // endpoint.
                    using (var scope = DialogModule.BeginLifetimeScope(Conversation.Container, activity))
                    {
                        var client = scope.Resolve<IConnectorClient>();
                        if (update.MembersAdded.Any())
                        {
                            var reply = activity.CreateReply();
                            foreach (var newMember in update.MembersAdded)
                            {
                                // Recipient is the bot, so the bot's own join gets no welcome; the
                                // single reply object is reused, with its text replaced for each
                                // member.
                                if (newMember.Id != activity.Recipient.Id)
                                {
                                    reply.ReplyToId = activity.Id;
                                    reply.Text = $"Welcome {newMember.Name}";
                                    await client.Conversations.ReplyToActivityAsync(reply);
                                }
                            }
                        }
                        break;
                    }
                    case ActivityTypes.ContactRelationUpdate:
                    break;
                case ActivityTypes.Typing:
                    break;
                case ActivityTypes.Ping:
                    break;
                default:
                    break;
            }
            return Request.CreateResponse(HttpStatusCode.OK);
        }
    }
}
