using Nest.Core.Logging;
using System;
using System.Collections.Generic;
using System.Diagnostics;

namespace Nest.Core.Domain
{
    public class EventHandler
    {
        private readonly IDictionary<Type, List<Object>> events = new Dictionary<Type, List<object>>();

        /// <summary>
        /// Drops every listener and every event type, so later Triggers log as unregistered until a
        /// Subscribe.
        /// </summary>
        internal void Reset()
        {
            foreach (var type in events.Keys)
            {
                events[type].Clear();
            }
            events.Clear();
        }

        /// <summary>
        /// Subscribe to any event that is returned when registering.
        /// </summary>
        public void Subscribe<T>(T listener)
        {
            // Listeners are keyed by the static type T, not the runtime type, so Subscribe and
            // Trigger must use the same T.
            var type = typeof(T);
            
            // Register the event if we are listening for an undefined one.
            if (!events.ContainsKey(type))
            {
                events.Add(type, new List<Object>());
            }

            // A listener already in the list is not added twice, so repeated Subscribe calls
            // invoke it once.
            if (!events[type].Contains(listener)) events[type].Add(listener);
            Logger.Log($"[EventHandler] Added listener on event {type}");
        }

        public void Unsubscribe<T>(T listener)
        {
            var type = typeof(T);
            
            // Event has not been registered, no listener is present.
            if (!events.ContainsKey(type)) return;
            // Removing a listener that was never added does nothing.
            events[type].Remove(listener);
        }

        /// <summary>
        /// Triggers an event of <see cref="T"/> with the entitiy as context
        /// </summary>
        public void Trigger<T>(Context context, params object[] parameters)
        {
            Trigger(typeof(T), context, parameters);
        }

        /// <summary>
        /// Triggers an event of <see cref="type"/> with the entitiy as context
        /// </summary>
        public void Trigger(Type type, Context context, params object[] parameters)
        {
            Logger.Log($"[EventHandler] Triggering event {type}");

            if (!events.ContainsKey(type))
            {
                Debug.WriteLine($"Event {type} is not registered (no listeners were added yet).");
                return;
            }

            // Copy list so we will not iterate over it
            var copy = new List<object>();
            // Iterating a copy lets listeners subscribe or unsubscribe during the call without
            // breaking the loop.
            copy.AddRange(events[type]);

            // Every stored listener is cast to Delegate here, so non-delegate listeners throw at
            // this point.
            foreach (Delegate listener in copy)
            {
                if (listener != null)
                {
                    try
                    {
                        // A listener that throws, or whose parameters don't match, is logged as a
                        // warning and the rest still run.
                        listener.DynamicInvoke(parameters);
                    }
                    catch
                    {
                        Logger.LogWarning($"Could not call event [{type}] on listener [{listener.GetType()}]. Method failed or wrong parameters.");
                    }
                }
                else
                {
                    Debug.WriteLine($"Removing listener from event [{type}] because it is null.");
                    // Null entries are removed from the live list, not the copy.
                    events[type].Remove(listener);
                }
            }
        }
    }
}
