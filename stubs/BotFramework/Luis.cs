// Stand-in for Bot Framework v3's Microsoft.Bot.Builder.Luis (not served here): asks LUIS (the v2 REST
// query, at the appSetting LuisEndpoint) for the message's intent and calls the dialog's method for it.
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Threading.Tasks;
using Microsoft.Bot.Builder.Dialogs;
using Microsoft.Bot.Builder.Luis.Models;
using Microsoft.Bot.Connector;
using Newtonsoft.Json;

namespace Microsoft.Bot.Builder.Luis
{
    [AttributeUsage(AttributeTargets.Class)]
    public class LuisModelAttribute : Attribute
    {
        /// <summary>
        /// Takes only the model id and key. The real attribute also takes an API version and
        /// domain; here the LuisEndpoint appSetting read in MessageReceived takes their place.
        /// </summary>
        public LuisModelAttribute(string modelID, string subscriptionKey)
        {
            ModelID = modelID;
            SubscriptionKey = subscriptionKey;
        }

        public string ModelID { get; }
        public string SubscriptionKey { get; }
    }

    [AttributeUsage(AttributeTargets.Method, AllowMultiple = true)]
    public class LuisIntentAttribute : Attribute
    {
        public LuisIntentAttribute(string intentName)
        {
            IntentName = intentName;
        }

        public string IntentName { get; }
    }

    [Serializable]
    public class LuisDialog<TResult> : IDialog<TResult>
    {
        /// <summary>
        /// The real LuisDialog takes its LUIS services through its constructor. This one has no
        /// constructor and reads the model from the class's LuisModel attribute on each message.
        /// </summary>
        public virtual Task StartAsync(IDialogContext context)
        {
            context.Wait(MessageReceived);
            return Task.CompletedTask;
        }

        protected virtual async Task MessageReceived(IDialogContext context, IAwaitable<IMessageActivity> item)
        {
            var message = await item;
            var model = GetType().GetCustomAttribute<LuisModelAttribute>();
            var uri = $"{ConfigurationManager.AppSettings["LuisEndpoint"]}{model.ModelID}?subscription-key={Uri.EscapeDataString(model.SubscriptionKey)}&q={Uri.EscapeDataString(message.Text ?? "")}";
            LuisResult result;
            using (var client = new HttpClient())
            {
                result = JsonConvert.DeserializeObject<LuisResult>(await client.GetStringAsync(uri));
            }
            var methods = GetType().GetMethods();
            MethodInfo Handler(string intent) => methods.FirstOrDefault(m => m.GetCustomAttributes<LuisIntentAttribute>().Any(a => a.IntentName == intent));
            var handler = Handler(result.TopScoringIntent?.Intent ?? "") ?? Handler("");
            await (Task)handler.Invoke(this, new object[] { context, result });
        }
    }
}

namespace Microsoft.Bot.Builder.Luis.Models
{
    public class IntentRecommendation
    {
        public string Intent { get; set; }
        public double? Score { get; set; }
    }

    public class EntityRecommendation
    {
        public string Entity { get; set; }
        public string Type { get; set; }
        public int? StartIndex { get; set; }
        public int? EndIndex { get; set; }
        public double? Score { get; set; }
    }

    public class LuisResult
    {
        public string Query { get; set; }
        public IntentRecommendation TopScoringIntent { get; set; }
        public IList<IntentRecommendation> Intents { get; set; }
        public IList<EntityRecommendation> Entities { get; set; }

        /// <summary>The first entity of that type.</summary>
        public bool TryFindEntity(string type, out EntityRecommendation entity)
        {
            entity = Entities?.FirstOrDefault(e => e.Type == type);
            return entity != null;
        }
    }
}
