/*
 * Keeps one delegate chain per event name in a static table. AddListener first has
 * OnListenerAdding create the name's entry or check its type, then appends the handler to the
 * chain. RemoveListener checks with OnListenerRemoving and then stores what is left through
 * OnListenerRemoved. Broadcast casts the stored chain to the caller's signature and invokes it.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// Event bus between the scripts: listeners are kept by event name, with no argument or with one.
/// A broadcast to a name with no listener does nothing; a listener or broadcast whose signature
/// differs from the one already registered under that name throws.
/// </summary>
public static class Messenger
{
    /// <summary>
    /// A value is null only between OnListenerAdding creating the key and the combine that follows;
    /// otherwise it holds every listener of that name as one multicast delegate.
    /// </summary>
    private static Dictionary<string, Delegate> eventTable = new Dictionary<string, Delegate>();

    public static void AddListener(string eventType, Action handler)
    {
        OnListenerAdding(eventType, handler);
        // The key is present because OnListenerAdding added it; casting a null entry gives null,
        // and null + handler is just handler, so the first listener starts the chain.
        eventTable[eventType] = (Action)eventTable[eventType] + handler;
    }

    public static void AddListener<T>(string eventType, Action<T> handler)
    {
        OnListenerAdding(eventType, handler);
        eventTable[eventType] = (Action<T>)eventTable[eventType] + handler;
    }

    public static void RemoveListener(string eventType, Action handler)
    {
        if (OnListenerRemoving(eventType, handler))
        {
            // Delegate subtraction takes out the last occurrence of handler; a handler that was
            // never added leaves the chain as it was.
            OnListenerRemoved(eventType, (Action)eventTable[eventType] - handler);
        }
    }

    public static void RemoveListener<T>(string eventType, Action<T> handler)
    {
        if (OnListenerRemoving(eventType, handler))
        {
            OnListenerRemoved(eventType, (Action<T>)eventTable[eventType] - handler);
        }
    }

    public static void Broadcast(string eventType)
    {
        Delegate d;
        if (eventTable.TryGetValue(eventType, out d) && d != null)
        {
            Action callback = d as Action;
            if (callback == null)
            {
                throw new InvalidOperationException("Broadcasting \"" + eventType + "\" with no argument, but its listeners take " + d.GetType().Name);
            }
            // Listeners run in the order they were added; if one throws, the ones after it do not
            // run.
            callback();
        }
    }

    public static void Broadcast<T>(string eventType, T arg1)
    {
        Delegate d;
        if (eventTable.TryGetValue(eventType, out d) && d != null)
        {
            Action<T> callback = d as Action<T>;
            if (callback == null)
            {
                throw new InvalidOperationException("Broadcasting \"" + eventType + "\" with " + typeof(T).Name + ", but its listeners are " + d.GetType().Name);
            }
            callback(arg1);
        }
    }

    private static void OnListenerAdding(string eventType, Delegate handler)
    {
        Delegate d;
        if (!eventTable.TryGetValue(eventType, out d))
        {
            eventTable.Add(eventType, null);
        }
        else if (d != null && d.GetType() != handler.GetType())
        {
            throw new InvalidOperationException("Adding a " + handler.GetType().Name + " listener to \"" + eventType + "\", whose listeners are " + d.GetType().Name);
        }
    }

    /// <summary>
    /// Removing from a name with no listener is allowed and does nothing.
    /// </summary>
    private static bool OnListenerRemoving(string eventType, Delegate handler)
    {
        Delegate d;
        if (!eventTable.TryGetValue(eventType, out d) || d == null)
        {
            return false;
        }
        if (d.GetType() != handler.GetType())
        {
            throw new InvalidOperationException("Removing a " + handler.GetType().Name + " listener from \"" + eventType + "\", whose listeners are " + d.GetType().Name);
        }
        return true;
    }

    private static void OnListenerRemoved(string eventType, Delegate remaining)
    {
        if (remaining == null)
        {
            // Dropping the emptied name keeps the table to names with listeners, and a later
            // listener of any signature may register under it.
            eventTable.Remove(eventType);
        }
        else
        {
            eventTable[eventType] = remaining;
        }
    }
}
