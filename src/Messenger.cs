using System.Collections.Generic;

/// <summary>
/// Named events. The back key does not broadcast here: Scene sends OnEscape to the top popup or
/// the scene only, so a handler that also listens for "ESCAPE" still runs once.
/// </summary>
public static class Messenger
{
    static readonly Dictionary<string, Callback> listeners = new Dictionary<string, Callback>();

    public static void AddListener(string eventType, Callback handler)
    {
        Callback d;
        listeners.TryGetValue(eventType, out d);
        listeners[eventType] = d + handler;
    }

    public static void RemoveListener(string eventType, Callback handler)
    {
        Callback d;
        if (listeners.TryGetValue(eventType, out d))
            listeners[eventType] = d - handler;
    }

    public static void Broadcast(string eventType)
    {
        Callback d;
        if (listeners.TryGetValue(eventType, out d) && d != null)
            d();
    }
}
