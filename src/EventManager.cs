using System;
using System.Collections.Generic;

/// <summary>
/// Passes game events to the listeners registered for the event's own type. A plain class rather than a
/// scene object, so listeners added on the frontend still hear events in every level.
/// </summary>
public class EventManager
{
    public delegate void EventDelegate<T>(T e) where T : GameEvent;

    private static EventManager s_Instance;
    public static EventManager Instance => s_Instance ??= new EventManager();

    private readonly Dictionary<Type, Delegate> m_Listeners = new Dictionary<Type, Delegate>();

    public void AddListener<T>(EventDelegate<T> listener) where T : GameEvent
    {
        m_Listeners.TryGetValue(typeof(T), out var listeners);
        m_Listeners[typeof(T)] = Delegate.Combine(listeners, listener);
    }

    public void RemoveListener<T>(EventDelegate<T> listener) where T : GameEvent
    {
        if (m_Listeners.TryGetValue(typeof(T), out var listeners))
        {
            m_Listeners[typeof(T)] = Delegate.Remove(listeners, listener);
        }
    }

    public void Raise(GameEvent e)
    {
        // The listeners are taken as they stand now, so one may remove itself while it runs.
        if (m_Listeners.TryGetValue(e.GetType(), out var listeners))
        {
            listeners?.DynamicInvoke(e);
        }
    }
}
