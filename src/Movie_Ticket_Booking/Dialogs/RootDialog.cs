/*
 * A plain dialog that counts incoming messages and answers the first one with an introduction and
 * an image.
 */
using System;
using System.Threading.Tasks;
using Microsoft.Bot.Builder.Dialogs;
using Microsoft.Bot.Connector;

namespace Movie_Ticket_Booking.Dialogs
{
    [Serializable]
    public class RootDialog : IDialog<object>
    {
        /// <summary>
        /// Starts at 1 and is serialized with the dialog, so the first message raises it to 2 and
        /// is the only one that matches the check below.
        /// </summary>
        internal int count = 1;
        public Task StartAsync(IDialogContext context)
        {
            // Registers the handler for the first message.
            context.Wait(MessageReceivedAsync);

            return Task.CompletedTask;
        }

        private async Task MessageReceivedAsync(IDialogContext context, IAwaitable<object> result)
        {
            count++;
            if(count == 2)
            {
                var image = new Attachment();
                image.ContentType = "image/png";
                image.ContentUrl = "http://paybefore.com/wp-content/uploads/2016/11/Robot_icon.png";
                var reply = context.MakeMessage();
                reply.Text = $"Hi I am a ChatBot. I can help you to book movie tickets";
                reply.Attachments.Add(image);
                await context.PostAsync(reply);
                context.Wait(MessageReceivedAsync);
            }
           
        }
    }
}
