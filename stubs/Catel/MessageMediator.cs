// Stand-in for the message mediator of the MVVM library (Catel.Messaging), which no registry
// serves: tagged messages delivered synchronously to the registered handlers. Names no WPF type.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Reflection;

namespace Catel.Messaging
{
    /// <summary>Sends a message to every handler registered for its exact type and tag.</summary>
    public interface IMessageMediator
    {
        bool SendMessage<TMessage>(TMessage message, object tag = null);

        bool Register<TMessage>(object recipient, Action<TMessage> handler, object tag = null);

        bool Unregister<TMessage>(object recipient, Action<TMessage> handler, object tag = null);
    }

    /// <summary>
    /// Holds recipients weakly, so that nobody has to unregister: a handler that is a method of
    /// its recipient is made again from the live recipient, and a registration whose recipient is
    /// gone is dropped. Delivery runs on the sender's thread; a handler that throws is traced and
    /// the others still run. Safe to use from any thread.
    /// </summary>
    public class MessageMediator : IMessageMediator
    {
        private class Registration
        {
            public Type MessageType;
            public WeakReference Recipient;
            public MethodInfo Method;
            /// <summary>Kept only for a handler that is not a method of the recipient.</summary>
            public Delegate Handler;
            public object Tag;

            public bool Matches(Type messageType, object recipient, Delegate handler, object tag)
            {
                return MessageType == messageType && ReferenceEquals(Recipient.Target, recipient) && Method == handler.Method &&
                    (Handler == null || Equals(Handler, handler)) && Equals(Tag, tag);
            }
        }

        private readonly List<Registration> registrations = new List<Registration>();

        /// <summary>Returns whether any handler received the message.</summary>
        public bool SendMessage<TMessage>(TMessage message, object tag = null)
        {
            var handlers = new List<Action<TMessage>>();
            lock (registrations)
            {
                registrations.RemoveAll(r => !r.Recipient.IsAlive);
                foreach (var registration in registrations)
                {
                    object recipient = registration.Recipient.Target;
                    if (recipient != null && registration.MessageType == typeof(TMessage) && Equals(registration.Tag, tag))
                        handlers.Add((Action<TMessage>)(registration.Handler ?? registration.Method.CreateDelegate(typeof(Action<TMessage>), recipient)));
                }
            }
            foreach (var handler in handlers)
            {
                try
                {
                    handler(message);
                }
                catch (Exception ex)
                {
                    Trace.TraceError("Message handler for '{0}' failed: {1}", tag, ex);
                }
            }
            return handlers.Count > 0;
        }

        /// <summary>Adds the registration unless the same one exists; returns whether it was added.</summary>
        public bool Register<TMessage>(object recipient, Action<TMessage> handler, object tag = null)
        {
            lock (registrations)
            {
                registrations.RemoveAll(r => !r.Recipient.IsAlive);
                if (registrations.Exists(r => r.Matches(typeof(TMessage), recipient, handler, tag)))
                    return false;
                registrations.Add(new Registration
                {
                    MessageType = typeof(TMessage),
                    Recipient = new WeakReference(recipient),
                    Method = handler.Method,
                    Handler = ReferenceEquals(handler.Target, recipient) ? null : handler,
                    Tag = tag
                });
                return true;
            }
        }

        /// <summary>Returns whether a registration was removed.</summary>
        public bool Unregister<TMessage>(object recipient, Action<TMessage> handler, object tag = null)
        {
            lock (registrations)
            {
                return registrations.RemoveAll(r => r.Matches(typeof(TMessage), recipient, handler, tag)) > 0;
            }
        }
    }
}
