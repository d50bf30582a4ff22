using System;
using System.Collections.Generic;

namespace AlreNor.Services.DevTools.EventListener
{
    /// <summary>
    /// Keyed notifications: listeners subscribe to a key and are called with each value notified
    /// under it. A listener tied to an owner is dropped once the owner is destroyed, checked at each
    /// notification; a listener of another value type than the notified value is skipped.
    /// </summary>
    public class EventListenerCenter
    {
        public static readonly EventListenerCenter Default = new EventListenerCenter();

        private class Listener
        {
            public UnityEngine.Object Owner;
            public bool HasOwner;
            public Action<object> Call;

            public bool IsDead { get { return HasOwner && Owner == null; } }
        }

        private readonly Dictionary<string, List<Listener>> _listeners = new Dictionary<string, List<Listener>>();

        /// <summary>
        /// Subscribes on Default until owner is destroyed.
        /// </summary>
        public static void Subscribe<T>(string key, UnityEngine.Object owner, Action<T> action)
        {
            Default.SubscribeUntilDestroy<T>(key, owner, action);
        }

        public void SubscribeUntilDestroy<T>(string key, UnityEngine.Object owner, Action<T> action)
        {
            List<Listener> listeners;
            if (!_listeners.TryGetValue(key, out listeners))
            {
                listeners = new List<Listener>();
                _listeners.Add(key, listeners);
            }

            listeners.Add(new Listener
            {
                Owner = owner,
                HasOwner = !ReferenceEquals(owner, null),
                Call = value =>
                {
                    if (value is T)
                    {
                        action((T)value);
                    }
                    else if (value == null && default(T) == null)
                    {
                        action(default(T));
                    }
                }
            });
        }

        /// <summary>
        /// Calls every live listener of key with value, even if the same value was notified before.
        /// </summary>
        public void SetValueAndForceNotify(string key, object value)
        {
            List<Listener> listeners;
            if (!_listeners.TryGetValue(key, out listeners))
            {
                return;
            }

            listeners.RemoveAll(listener => listener.IsDead);
            foreach (Listener listener in listeners.ToArray())
            {
                if (!listener.IsDead)
                {
                    listener.Call(value);
                }
            }
        }
    }
}
