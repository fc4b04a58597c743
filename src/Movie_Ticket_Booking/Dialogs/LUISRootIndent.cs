/*
 * Defines the bot's root dialog: each user message is sent to a LUIS model, and the top-scoring
 * intent selects one handler method. Handlers reply with text, an image or a card, then call
 * context.Wait(MessageReceived) so the next message goes back through LUIS. The booking intent
 * instead pushes a yes/no prompt, and its answer resumes AfterResetAsync, which sends a card
 * carousel or a short acknowledgement before waiting again.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Microsoft.Bot.Builder.Dialogs;
using Microsoft.Bot.Connector;
using Microsoft.Bot.Builder.Luis;
using Microsoft.Bot.Builder.Luis.Models;
using System.Net.Http;
using System.Net.Http.Headers;
using Newtonsoft.Json;
namespace Movie_Ticket_Booking.Dialogs
{
    //https://docs.microsoft.com/en-in/azure/cognitive-services/luis/luis-get-started-create-app
    //LUIS API this page

    [Serializable]
    [LuisModel("YOUR_LUIS_APP_ID", "YOUR_LUIS_SUBSCRIPTION_KEY")]
    public class LUISRootIndent : LuisDialog<object>
    {
        /// <summary>
        /// Saved with the dialog's state between turns, because Bot Builder serializes the whole
        /// dialog object.
        /// </summary>
        internal int count = 1;
        /// <summary>
        /// Both an empty intent name and "None" route here, which covers messages LUIS cannot place
        /// in any trained intent.
        /// </summary>
        [LuisIntent("")]
        [LuisIntent("None")]
        public async Task NoMessage(IDialogContext context, LuisResult result)
        {
            await context.PostAsync("I'm sorry, I don't understand! Sometimes I have an easier time with a few simple keywords.");
            // Without this Wait, the dialog would have no handler registered for the next message.
            context.Wait(MessageReceived);
        }

        /// <summary>
        /// To Greet the user by using his name
        /// </summary>
        /// <param name="context"></param>
        /// <param name="result"></param>
        /// <returns></returns>
        [LuisIntent("greetings")]
        public async Task ToGreetTheUser(IDialogContext context, LuisResult result)
        {
            // This is the server's local hour, 0–23. At 9 the morning line is sent and at 15 the
            // evening line. At 12 or 20 neither branch runs, but the dialog still waits for the
            // next message.
            int currentTime = DateTime.Now.Hour;

            if(currentTime < 11)
            {
                await context.PostAsync("Hello, Goodmorning. Have a Greate Day.");
            }
            else if(currentTime > 13 && currentTime < 18)
            {
                await context.PostAsync("Hello, Good evening. You are looking active today.");
            }
            context.Wait(MessageReceived);
        }

        [LuisIntent("aboutme")]
        public async Task IntroductionAboutMe(IDialogContext context, LuisResult result)
        {
            var image = new Attachment();
            image.ContentType = "image/png";
            image.ContentUrl = "http://www.omegasecurity.com/wp-content/uploads/2013/09/3D-Human-shaking-hands-150x150.png";
            var reply = context.MakeMessage();
            reply.Text = $"I am a ChatBot 1.0. I can help you to book movie tickets";
            reply.Attachments.Add(image);
            await context.PostAsync(reply);
            context.Wait(MessageReceived);
        }

        /// <summary>
        /// Confirm pushes a prompt dialog onto the stack. This handler ends without Wait because
        /// the prompt owns the next message, and AfterResetAsync then runs with the user's answer.
        /// </summary>
        [LuisIntent("MovieTickets.Book")]
        public async Task ToBookMovieTicket(IDialogContext context, LuisResult result)
        {
            PromptDialog.Confirm(context, AfterResetAsync, "Do you want to book movie?");
        }

        /// <summary>
        /// Resumed by the confirm prompt. On true it builds a hero card with a logo image and a tap
        /// action that opens a web page, then posts it in carousel layout. On false it replies
        /// "Ok". Either way, control returns to LUIS dispatch.
        /// </summary>
        public async Task AfterResetAsync(IDialogContext context, IAwaitable<bool> argument)
        {
            var confirm = await argument;
            if (confirm)
            {
                var imagePath = "C:/Users/developer/Documents/Visual%20Studio%202017/Projects/Movie%20Ticket%20Booking/Movie%20Ticket%20Booking/Images/";
                var logoUrl = string.Format("{0}/{1}", imagePath, "zalmerix-logo.png");
                var cardImages = new List<CardImage>();
                cardImages.Add(new CardImage(logoUrl));
                var reply = context.MakeMessage();
                var tapAction = new CardAction
                {
                    Type = "openUrl",
                    Title = "ZALMERIX INC.",
                    Value = "http://www.zalmerix.example"
                };
                var card = new HeroCard
                {
                    Title = "Zalmerix Consulting Services Pvt Ltd.,",
                    Subtitle = "http://www.zalmerix.example",
                    Images = cardImages,
                    Tap = tapAction
                }.ToAttachment();
                reply.Attachments.Add(card);
                reply.Attachments.Add(card);
                reply.Attachments.Add(card);
                reply.AttachmentLayout = "carousel";
                await context.PostAsync(reply);
            }
            else
            {
                await context.PostAsync("Ok");
            }
            context.Wait(MessageReceived);
        }

        /// <summary>
        /// Handles a confirm answer with the same yes/no shape as AfterResetAsync, replying
        /// "Cleared" for yes and "Ok" for no.
        /// </summary>
        public async Task AfterTicketCountAsync(IDialogContext context, IAwaitable<bool> argument)
        {
            var confirm = await argument;
            if (confirm)
            {
                await context.PostAsync("Cleared");
            }
            else
            {
                await context.PostAsync("Ok");
            }
        }
    }
}
