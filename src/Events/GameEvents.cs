using System;
using System.Collections.Generic;

namespace Events
{
    /// <summary>
    /// Calls the listeners of an event type in the order they were added.
    /// </summary>
    public static class GameEvents
    {
        private static readonly Dictionary<string, List<Action<Event>>> _listeners = new Dictionary<string, List<Action<Event>>>();

        public static void AddListener(string type, Action<Event> listener)
        {
            if (!_listeners.ContainsKey(type))
                _listeners[type] = new List<Action<Event>>();
            _listeners[type].Add(listener);
        }

        public static void RemoveListener(string type, Action<Event> listener)
        {
            if (_listeners.ContainsKey(type))
                _listeners[type].Remove(listener);
        }

        public static void DispatchEvent(Event e)
        {
            // A copy, so a listener may remove itself (or be destroyed) while the event goes out.
            if (_listeners.ContainsKey(e.Type))
                foreach (var listener in _listeners[e.Type].ToArray())
                    listener(e);
        }
    }
}
