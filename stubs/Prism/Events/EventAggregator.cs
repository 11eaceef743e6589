// Stand-in for Prism (Prism.Core): the event aggregator and its events. Only the members GradskoOko calls.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace Prism.Events
{
    public interface IEventAggregator
    {
        TEventType GetEvent<TEventType>() where TEventType : EventBase, new();
    }

    /// <summary>Hands out one event instance per event type.</summary>
    public class EventAggregator : IEventAggregator
    {
        private readonly Dictionary<Type, EventBase> _events = new Dictionary<Type, EventBase>();

        public TEventType GetEvent<TEventType>() where TEventType : EventBase, new()
        {
            lock (_events)
            {
                if (!_events.TryGetValue(typeof(TEventType), out var existing))
                {
                    existing = new TEventType();
                    _events.Add(typeof(TEventType), existing);
                }

                return (TEventType)existing;
            }
        }
    }

    /// <summary>
    /// Keeps subscribers by weak reference to their target (Prism's default), so a dropped view
    /// model stops receiving; static handlers are held strongly. Handlers run on the publisher's thread.
    /// </summary>
    public abstract class EventBase
    {
        private readonly List<Subscription> _subscriptions = new List<Subscription>();

        protected void AddSubscription(Delegate action)
        {
            var subscription = new Subscription(action ?? throw new ArgumentNullException(nameof(action)));
            lock (_subscriptions)
            {
                _subscriptions.Add(subscription);
            }
        }

        /// <summary>The live handlers; subscriptions whose target was collected are dropped.</summary>
        protected List<Delegate> LiveHandlers()
        {
            lock (_subscriptions)
            {
                var handlers = new List<Delegate>();
                _subscriptions.RemoveAll(s =>
                {
                    var handler = s.Handler();
                    if (handler != null)
                    {
                        handlers.Add(handler);
                    }

                    return handler == null;
                });
                return handlers;
            }
        }

        private sealed class Subscription
        {
            private readonly Delegate _strong;
            private readonly WeakReference _target;
            private readonly MethodInfo _method;
            private readonly Type _type;

            public Subscription(Delegate action)
            {
                if (action.Target == null)
                {
                    _strong = action;
                }
                else
                {
                    _target = new WeakReference(action.Target);
                    _method = action.Method;
                    _type = action.GetType();
                }
            }

            public Delegate Handler()
            {
                if (_strong != null)
                {
                    return _strong;
                }

                var target = _target.Target;
                return target == null ? null : _method.CreateDelegate(_type, target);
            }
        }
    }

    public class PubSubEvent<TPayload> : EventBase
    {
        /// <summary>
        /// Subscribe returns nothing and takes no thread, filter or keep-alive option here, so a
        /// subscription can't be removed and always runs on the publisher's thread, held weakly.
        /// Prism returns a SubscriptionToken for Unsubscribe and offers those options.
        /// </summary>
        public void Subscribe(Action<TPayload> action)
        {
            AddSubscription(action);
        }

        public void Publish(TPayload payload)
        {
            foreach (Action<TPayload> handler in LiveHandlers())
            {
                handler(payload);
            }
        }
    }

    public class PubSubEvent : EventBase
    {
        public void Subscribe(Action action)
        {
            AddSubscription(action);
        }

        public void Publish()
        {
            foreach (Action handler in LiveHandlers())
            {
                handler();
            }
        }
    }
}
