// Stand-in for Bot Framework v3's Microsoft.Bot.Connector (not served here): the activity schema
// and the client that posts a bot's replies to the channel, with only the members the bots call.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace Microsoft.Bot.Connector
{
    public static class ActivityTypes
    {
        public const string Message = "message";
        public const string ConversationUpdate = "conversationUpdate";
        public const string ContactRelationUpdate = "contactRelationUpdate";
        public const string Typing = "typing";
        public const string DeleteUserData = "deleteUserData";
        public const string Ping = "ping";
    }

    public class ChannelAccount
    {
        public string Id { get; set; }
        public string Name { get; set; }
    }

    public interface IActivity
    {
        string Type { get; set; }
        string Id { get; set; }
        string ServiceUrl { get; set; }
        ChannelAccount From { get; set; }
        ChannelAccount Recipient { get; set; }
        ChannelAccount Conversation { get; set; }
        string ReplyToId { get; set; }
    }

    public interface IMessageActivity : IActivity
    {
        string Text { get; set; }
        IList<Attachment> Attachments { get; set; }
        string AttachmentLayout { get; set; }
    }

    public interface IConversationUpdateActivity : IActivity
    {
        IList<ChannelAccount> MembersAdded { get; set; }
    }

    public class Activity : IMessageActivity, IConversationUpdateActivity
    {
        public string Type { get; set; }
        public string Id { get; set; }
        public string ServiceUrl { get; set; }
        public ChannelAccount From { get; set; }
        public ChannelAccount Recipient { get; set; }
        public ChannelAccount Conversation { get; set; }
        public string ReplyToId { get; set; }
        public string Text { get; set; }
        public IList<Attachment> Attachments { get; set; }
        public string AttachmentLayout { get; set; }
        public IList<ChannelAccount> MembersAdded { get; set; }

        /// <summary>A message from the recipient back to the sender, in reply to this activity.</summary>
        public Activity CreateReply()
        {
            // The real CreateReply takes optional text and locale and also copies ChannelId. This
            // one takes no arguments and leaves Text and ChannelId unset, so callers set Text
            // themselves.
            return new Activity
            {
                Type = ActivityTypes.Message,
                ServiceUrl = ServiceUrl,
                From = Recipient,
                Recipient = From,
                Conversation = Conversation,
                ReplyToId = Id,
                Attachments = new List<Attachment>(),
            };
        }
    }

    public class Attachment
    {
        public string ContentType { get; set; }
        public string ContentUrl { get; set; }
        public object Content { get; set; }
    }

    public class CardImage
    {
        public CardImage(string url)
        {
            Url = url;
        }

        public string Url { get; set; }
    }

    public class CardAction
    {
        public string Type { get; set; }
        public string Title { get; set; }
        public object Value { get; set; }
    }

    public class HeroCard
    {
        public string Title { get; set; }
        public string Subtitle { get; set; }
        public IList<CardImage> Images { get; set; }
        public CardAction Tap { get; set; }

        public Attachment ToAttachment()
        {
            return new Attachment { ContentType = "application/vnd.microsoft.card.hero", Content = this };
        }
    }

    /// <summary>Sign-in check stand-in: lets every request through, as the Bot Framework does when no MicrosoftAppId is set.</summary>
    public class BotAuthenticationAttribute : Attribute
    {
    }

    public interface IConnectorClient
    {
        Conversations Conversations { get; }
    }

    public class ConnectorClient : IConnectorClient
    {
        public ConnectorClient(Uri baseUri)
        {
            Conversations = new Conversations(baseUri);
        }

        public Conversations Conversations { get; }
    }

    public class Conversations
    {
        private static readonly JsonSerializerSettings Settings = new JsonSerializerSettings
        {
            ContractResolver = new CamelCasePropertyNamesContractResolver(),
            NullValueHandling = NullValueHandling.Ignore,
        };
        private readonly Uri _baseUri;

        public Conversations(Uri baseUri)
        {
            _baseUri = baseUri;
        }

        /// <summary>POSTs the activity to the channel as a reply to activity ReplyToId.</summary>
        public async Task ReplyToActivityAsync(Activity activity)
        {
            // Unlike the real client, this sends no authorization header and returns no
            // ResourceResponse, and a null ReplyToId becomes an empty path segment instead of a
            // validation error.
            var uri = $"{_baseUri.AbsoluteUri.TrimEnd('/')}/v3/conversations/{Uri.EscapeDataString(activity.Conversation.Id)}/activities/{Uri.EscapeDataString(activity.ReplyToId ?? "")}";
            var content = new StringContent(JsonConvert.SerializeObject(activity, Settings), Encoding.UTF8, "application/json");
            using (var client = new HttpClient())
            {
                (await client.PostAsync(uri, content).ConfigureAwait(false)).EnsureSuccessStatusCode();
            }
        }
    }
}
