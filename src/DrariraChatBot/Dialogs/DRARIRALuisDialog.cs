/*
 * Answers chat messages by mapping the intent that a LUIS model assigns to each message onto one
 * handler method, which posts replies to the conversation. The constructor records the sender's
 * name and a UTC timestamp, and the greeting handlers use these to choose their wording. Each
 * search handler reads one named entity from the LUIS result. Depending on the StandaloneAPI app
 * setting, it then either sends that value as the last path segment of an HTTP GET or queries
 * DataAccess directly, and posts the answer. On its normal path every handler ends with
 * context.Wait(MessageReceived), so the next message is sent to LUIS again and dispatched here.
 */
using Microsoft.Bot.Builder.Dialogs;
using Microsoft.Bot.Builder.Luis;
using Microsoft.Bot.Builder.Luis.Models;
using Microsoft.Bot.Connector;
using StandaloneBot.Utilities;
using System;
using System.Configuration;
using System.Net.Http;
using System.Threading.Tasks;
using System.Web;

namespace StandaloneBot.Dialogs
{
    /// <summary>
    /// Bot Builder serializes dialogs into conversation state between turns, which is why the class
    /// is Serializable. Both fields below are saved with it and stay the same on later turns.
    /// </summary>
    [LuisModel(Constants.LUIS_APP_ID, Constants.LUIS_SUBSCRIPTION_KEY)]
    [Serializable]
    public class DRARIRALuisDialog : LuisDialog<object>
    {
        private readonly string _userName;
        /// <summary>
        /// This is set only in the constructor, not when each message arrives, so every greeting
        /// from this dialog instance uses the same moment.
        /// </summary>
        private readonly DateTime _msgReceivedDate;

        public DRARIRALuisDialog(IActivity activity) : base()
        {
            // Reading Name from a null From throws NullReferenceException, so the activity must
            // carry a sender.
            _userName = activity.From.Name;
            _msgReceivedDate = DateTime.UtcNow;
        }

        #region None
        /// <summary>
        /// The empty-string and both casings of none send unmatched or low-confidence results to
        /// this fallback reply.
        /// </summary>
        [LuisIntent("")]
        [LuisIntent("none")]
        [LuisIntent("None")]
        public async Task None(IDialogContext context, LuisResult luisResult)
        {
            await context.PostAsync($"Sorry {_userName}, I did not understand you.");
            context.Wait(MessageReceived);
        }
        #endregion

        #region Greeting
        [LuisIntent("Greet.Welcome")]
        public async Task GreetWelcome(IDialogContext context, LuisResult luisResult)
        {
            // The "tt" specifier returns the AM/PM designator of the current culture, applied to a
            // UTC time. For example, 09:30 UTC gives "AM" and a morning greeting, and 15:00 gives
            // "PM". Under a culture whose designators are not these exact strings, the default
            // greeting is used.
            string message = _msgReceivedDate.ToString("tt");
            switch (message)
            {
                case "AM":
                    {
                        message = $"Good morning, {_userName}.. :)";
                        break;
                    }
                case "PM":
                    {
                        message = $"Good Evening, {_userName}.. :)";
                        break;
                    }
                default:
                    {
                        message = $"Hey {_userName}.. :)";
                        break;
                    }
            }

            await context.PostAsync(message);
            context.Wait(MessageReceived);
        }

        [LuisIntent("Greet.Farewell")]
        public async Task GreetFarewell(IDialogContext context, LuisResult luisResult)
        {
            // Only an exact "AM" designator gives the day wish; "PM" or any other culture's
            // designator gives the second message.
            string message = _msgReceivedDate.ToString("tt") == "AM" ? $"Good bye, {_userName}.. Have a nice day.. :)" : $"b'bye {_userName}, Take care..";

            await context.PostAsync(message);
            context.Wait(MessageReceived);
        }
        #endregion

        #region Task
        [LuisIntent("Search.DeliveryUnit")]
        public async Task SearchDeliveryUnit(IDialogContext context, LuisResult luisResult)
        {
            // Convert.ToBoolean returns false when the setting is missing, so the DataAccess
            // branch is the default. Text other than true or false, in any letter case, throws
            // FormatException.
            if (Convert.ToBoolean(ConfigurationManager.AppSettings["StandaloneAPI"]))
            {
                // If the entity is absent, the request path ends with an empty segment rather than
                // being skipped.
                string DeliveryUnit = luisResult.TryFindEntity("DeliveryUnit", out EntityRecommendation apiEntity) ? apiEntity.Entity : string.Empty;

                try
                {
                    // will call DRARIRA API and get the status
                    using (HttpClient client = new HttpClient())
                    {
                        var requestUri = $"http://localhost:8894/api/DrariraChatBot/{DeliveryUnit}";
                        var response = await client.GetAsync(requestUri);
                        // On a non-success status nothing is posted, and the dialog still waits
                        // for the next message.
                        if (response.IsSuccessStatusCode)
                        {
                            var result = await response.Content.ReadAsStringAsync();

                            await context.PostAsync($"The planning status of the Master Item {DeliveryUnit} is {result}");
                        }
                    }
                }
                catch (Exception ex)
                {
                    throw ex;
                }
            }
            else
            {
                string DeliveryUnit = string.Empty;
                string ResultData = string.Empty;
                DataAccess dataAccess = new DataAccess();

                // Without the entity, no lookup happens, and the reply below is still posted with
                // both placeholders empty.
                if (luisResult.TryFindEntity("DeliveryUnit", out EntityRecommendation entity))
                {
                    DeliveryUnit = entity.Entity;

                    try
                    {
                        ResultData = dataAccess.GetDeliveryUnitStatus(DeliveryUnit);
                    }
                    catch (Exception ex)
                    {
                        throw ex;
                    }
                }

                await context.PostAsync($"The planning status of the Master Item {DeliveryUnit} is {ResultData}");
            }
            context.Wait(MessageReceived);
        }

        [LuisIntent("Search.ProductionOrder")]
        public async Task SearchProductionOrder(IDialogContext context, LuisResult luisResult)
        {
            if (Convert.ToBoolean(ConfigurationManager.AppSettings["StandaloneAPI"]))
            {
                // This handler reads the same DeliveryUnit entity as SearchDeliveryUnit, and only
                // the reply wording differs in this branch.
                string DeliveryUnit = luisResult.TryFindEntity("DeliveryUnit", out EntityRecommendation apiEntity) ? apiEntity.Entity : string.Empty;

                try
                {
                    // will call DRARIRA API and get the status
                    using (HttpClient client = new HttpClient())
                    {
                        var requestUri = $"http://localhost:8894/api/DrariraChatBot/{DeliveryUnit}";
                        var response = await client.GetAsync(requestUri);
                        if (response.IsSuccessStatusCode)
                        {
                            var result = await response.Content.ReadAsStringAsync();

                            await context.PostAsync($"The production orders for master item  {DeliveryUnit} are {result}");
                        }
                    }
                }
                catch (Exception ex)
                {
                    throw ex;
                }
            }
            else
            {
                string DeliveryUnit = string.Empty;
                DataAccess dataAccess = new DataAccess();

                // Unlike SearchDeliveryUnit, a missing entity means nothing is posted at all
                // before waiting.
                if (luisResult.TryFindEntity("DeliveryUnit", out EntityRecommendation entity))
                {
                    DeliveryUnit = entity.Entity;
                    var productionOrders = dataAccess.GetProductionOrdersForMasterItem(DeliveryUnit);

                    // The header goes out first, then each order is sent as its own message. An
                    // empty result leaves only the header.
                    await context.PostAsync($"The production orders for master item {DeliveryUnit} are");

                    foreach (var item in productionOrders)
                    {
                        await context.PostAsync(item);
                    }

                    productionOrders = null;
                }
            }
            context.Wait(MessageReceived);
        }

        [LuisIntent("Search.DispatchSignal")]
        public async Task SearchDispatchSignal(IDialogContext context, LuisResult luisResult)
        {
            if (Convert.ToBoolean(ConfigurationManager.AppSettings["StandaloneAPI"]))
            {
                // The production order id comes from the entity named DispatchSignal, not from a
                // separately named order entity.
                string productionOrderId = luisResult.TryFindEntity("DispatchSignal", out EntityRecommendation apiEntity) ? apiEntity.Entity : string.Empty;

                try
                {
                    // will call DRARIRA API and get the status
                    using (HttpClient client = new HttpClient())
                    {
                        var requestUri = $"http://localhost:8894/api/DrariraChatBot/{productionOrderId}";
                        var response = await client.GetAsync(requestUri);
                        if (response.IsSuccessStatusCode)
                        {
                            var result = await response.Content.ReadAsStringAsync();

                            await context.PostAsync($"The production order  {productionOrderId} is {result}");
                        }
                    }
                }
                catch (Exception ex)
                {
                    throw ex;
                }
            }
            else
            {
                string productionOrderId = string.Empty;
                string ResultData = string.Empty;
                DataAccess dataAccess = new DataAccess();

                // A missing entity still produces the reply below, with the id and result both
                // empty.
                if (luisResult.TryFindEntity("DispatchSignal", out EntityRecommendation entity))
                {
                    productionOrderId = entity.Entity;

                    try
                    {
                        ResultData = dataAccess.GetDispatchFromProductionOrder(productionOrderId);
                    }
                    catch (Exception ex)
                    {
                        throw ex;
                    }
                }

                await context.PostAsync($"The production order  {productionOrderId} is {ResultData}");

            }
            context.Wait(MessageReceived);
        }

        [LuisIntent("Search.ExternalProducer")]
        public async Task SearchExternalProducer(IDialogContext context, LuisResult luisResult)
        {
            if (Convert.ToBoolean(ConfigurationManager.AppSettings["StandaloneAPI"]))
            {
                string externalProducer = luisResult.TryFindEntity("ExternalProducer", out EntityRecommendation apiEntity) ? apiEntity.Entity : string.Empty;

                try
                {
                    // will call DRARIRA API and get the status
                    using (HttpClient client = new HttpClient())
                    {
                        var requestUri = $"http://localhost:8894/api/DrariraChatBot/{externalProducer}";
                        var response = await client.GetAsync(requestUri);
                        if (response.IsSuccessStatusCode)
                        {
                            var result = await response.Content.ReadAsStringAsync();

                            await context.PostAsync($"The stations with external producer  {externalProducer} are {result}");
                        }
                    }
                }
                catch (Exception ex)
                {
                    throw ex;
                }
            }
            else
            {
                string externalProducer = string.Empty;
                DataAccess dataAccess = new DataAccess();

                // The entity must be present for any reply, but the station query takes no
                // argument, so the extracted value does not change what is fetched.
                if (luisResult.TryFindEntity("ExternalProducer", out EntityRecommendation entity))
                {
                    externalProducer = entity.Entity;
                    var stationData = dataAccess.GetStationsWithExternalProducer();

                    // Each station is posted as a separate message after this header. An empty
                    // list leaves just the header.
                    await context.PostAsync($"The stations are");

                    foreach (var item in stationData)
                    {
                        await context.PostAsync(item);
                    }

                    stationData = null;
                }
            }
            context.Wait(MessageReceived);
        }
        #endregion
    }
}
