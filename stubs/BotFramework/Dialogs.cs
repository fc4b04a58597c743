// Stand-in for Bot Framework v3's Microsoft.Bot.Builder.Dialogs (not served here): each conversation's
// dialog is kept in memory between requests, and replies go to the channel through ConnectorClient.
using System;
using System.Collections.Concurrent;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Autofac;
using Microsoft.Bot.Connector;

namespace Microsoft.Bot.Builder.Dialogs
{
    public interface IDialog<out TResult>
    {
        Task StartAsync(IDialogContext context);
    }

    public delegate Task ResumeAfter<in T>(IDialogContext context, IAwaitable<T> result);

    public interface IAwaitable<out T>
    {
        IAwaiter<T> GetAwaiter();
    }

    public interface IAwaiter<out T> : INotifyCompletion
    {
        bool IsCompleted { get; }
        T GetResult();
    }

    public interface IDialogContext
    {
        Task PostAsync(string text);
        Task PostAsync(IMessageActivity message);
        IMessageActivity MakeMessage();
        /// <summary>The next message of the conversation goes to resume.</summary>
        void Wait(ResumeAfter<IMessageActivity> resume);
    }

    internal sealed class Awaitable<T> : IAwaitable<T>, IAwaiter<T>
    {
        private readonly T _value;

        public Awaitable(T value)
        {
            _value = value;
        }

        public bool IsCompleted => true;
        public IAwaiter<T> GetAwaiter() => this;
        public T GetResult() => _value;
        public void OnCompleted(Action continuation) => continuation();
    }

    internal sealed class DialogContext : IDialogContext
    {
        private readonly Activity _incoming;

        public DialogContext(Activity incoming)
        {
            _incoming = incoming;
        }

        public ResumeAfter<IMessageActivity> Next { get; set; }
        public Task Pending { get; set; } = Task.CompletedTask;

        public Task PostAsync(string text)
        {
            var message = MakeMessage();
            message.Text = text;
            return PostAsync(message);
        }

        public Task PostAsync(IMessageActivity message) =>
            new ConnectorClient(new Uri(_incoming.ServiceUrl)).Conversations.ReplyToActivityAsync((Activity)message);

        public IMessageActivity MakeMessage() => _incoming.CreateReply();

        public void Wait(ResumeAfter<IMessageActivity> resume) => Next = resume;
    }

    public static class Conversation
    {
        private static readonly ConcurrentDictionary<string, ResumeAfter<IMessageActivity>> Waiting = new ConcurrentDictionary<string, ResumeAfter<IMessageActivity>>();

        /// <summary>
        /// This container is built empty. The real Conversation.Container comes with the library's
        /// dialog registrations already in it.
        /// </summary>
        public static readonly IContainer Container = new ContainerBuilder().Build();

        /// <summary>Hands the message to the handler its conversation waits with, starting makeRoot() when none waits.</summary>
        public static async Task SendAsync(Activity toBot, Func<IDialog<object>> makeRoot)
        {
            var context = new DialogContext(toBot);
            if (!Waiting.TryRemove(toBot.Conversation.Id, out var resume))
            {
                await makeRoot().StartAsync(context);
                resume = context.Next;
            }
            context.Next = null;
            await resume(context, new Awaitable<IMessageActivity>(toBot));
            await context.Pending;
            if (context.Next != null)
            {
                Waiting[toBot.Conversation.Id] = context.Next;
            }
        }
    }

    public static class PromptDialog
    {
        /// <summary>Posts the prompt and resumes with true for yes/y, false for no/n; asks again for anything else.</summary>
        public static void Confirm(IDialogContext context, ResumeAfter<bool> resume, string prompt)
        {
            ((DialogContext)context).Pending = context.PostAsync(prompt);
            context.Wait(async (next, message) =>
            {
                switch ((await message).Text?.Trim().ToLowerInvariant())
                {
                    case "yes":
                    case "y":
                        await resume(next, new Awaitable<bool>(true));
                        break;
                    case "no":
                    case "n":
                        await resume(next, new Awaitable<bool>(false));
                        break;
                    // The real prompt gives up after a set number of attempts, three by default,
                    // and can post a separate retry text. This one posts the same prompt again,
                    // with no limit on attempts.
                    default:
                        Confirm(next, resume, prompt);
                        break;
                }
            });
        }
    }
}

namespace Microsoft.Bot.Builder.Dialogs.Internals
{
    public static class DialogModule
    {
        /// <summary>A scope in which IConnectorClient is the client of the activity's channel.</summary>
        public static ILifetimeScope BeginLifetimeScope(ILifetimeScope container, IActivity activity)
        {
            return container.BeginLifetimeScope(builder =>
                builder.Register(c => new ConnectorClient(new Uri(activity.ServiceUrl))).As<IConnectorClient>());
        }
    }
}
