// Stand-in for Caliburn.Micro's IHandle<T>, IEventAggregator and EventAggregator: a message is
// handed synchronously, on the publishing thread, to every subscriber that handles its type or a
// base type of it. Subscribers are held weakly, so one that is never unsubscribed can still be
// collected. No WPF type is touched.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;

namespace Caliburn.Micro
{
    public interface IHandle<TMessage>
    {
        void Handle(TMessage message);
    }

    public interface IEventAggregator
    {
        void Subscribe(object subscriber);
        void Unsubscribe(object subscriber);
        void Publish(object message);
    }

    public class EventAggregator : IEventAggregator
    {
        private readonly List<WeakReference> _subscribers = new List<WeakReference>();

        public virtual void Subscribe(object subscriber)
        {
            if (subscriber == null)
                throw new ArgumentNullException(nameof(subscriber));
            lock (_subscribers)
            {
                if (_subscribers.Any(w => ReferenceEquals(w.Target, subscriber)))
                    return;
                _subscribers.Add(new WeakReference(subscriber));
            }
        }

        public virtual void Unsubscribe(object subscriber)
        {
            lock (_subscribers)
            {
                _subscribers.RemoveAll(w => ReferenceEquals(w.Target, subscriber) || !w.IsAlive);
            }
        }

        /// <summary>
        /// Subscribers are read once before delivery, so a handler may subscribe or unsubscribe
        /// while the message is being delivered.
        /// </summary>
        public virtual void Publish(object message)
        {
            if (message == null)
                throw new ArgumentNullException(nameof(message));
            List<object> targets;
            lock (_subscribers)
            {
                _subscribers.RemoveAll(w => !w.IsAlive);
                targets = _subscribers.Select(w => w.Target).Where(t => t != null).ToList();
            }

            var messageType = message.GetType();
            foreach (var target in targets)
            {
                foreach (var handle in HandlersOf(target.GetType(), messageType))
                {
                    try
                    {
                        handle.Invoke(target, new[] { message });
                    }
                    catch (TargetInvocationException e) when (e.InnerException != null)
                    {
                        ExceptionDispatchInfo.Capture(e.InnerException).Throw();
                    }
                }
            }
        }

        private static IEnumerable<MethodInfo> HandlersOf(Type subscriberType, Type messageType)
        {
            return subscriberType.GetInterfaces()
                .Where(i => i.IsGenericType && i.GetGenericTypeDefinition() == typeof(IHandle<>)
                            && i.GetGenericArguments()[0].IsAssignableFrom(messageType))
                .Select(i => i.GetMethod("Handle"));
        }
    }
}
