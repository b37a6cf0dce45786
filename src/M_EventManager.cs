using System.Collections.Generic;
using NorvelixLibrary.EnumList;
using NorvelixLibrary.EventManager;
using UnityEngine;

/// <summary>
/// The game's event bus. Every object talks through Instance: a post calls the event's listeners
/// at once, in the order they were added, so the poster can read the results right after posting.
/// </summary>
public class M_EventManager : MonoBehaviour
{
    private static M_EventManager instance;

    private Dictionary<EVENT_TYPE, List<OnEventHandler>> listeners = new Dictionary<EVENT_TYPE, List<OnEventHandler>>();

    /// <summary>
    /// Made on first use and kept through scene loads, so it is ready before any component's Start.
    /// </summary>
    public static M_EventManager Instance
    {
        get
        {
            if (instance == null)
            {
                GameObject eventManager = new GameObject("M_EventManager");
                DontDestroyOnLoad(eventManager);
                instance = eventManager.AddComponent<M_EventManager>();
            }
            return instance;
        }
    }

    public void AddListener(EVENT_TYPE eventType, OnEventHandler listener)
    {
        if (!listeners.ContainsKey(eventType))
        {
            listeners.Add(eventType, new List<OnEventHandler>());
        }
        listeners[eventType].Add(listener);
    }

    public void RemoveListener(EVENT_TYPE eventType, OnEventHandler listener)
    {
        if (listeners.ContainsKey(eventType))
        {
            listeners[eventType].RemoveAll(l => l == listener);
        }
    }

    /// <summary>
    /// Calls each listener once, in order; one removed during the post is skipped, one added during
    /// it hears it too (M_UIManager adds O_Sets while INIT_GAME runs). A listener whose object was
    /// destroyed is dropped.
    /// </summary>
    public void PostNotification(EVENT_TYPE eventType, Component sender, object param = null)
    {
        if (!listeners.ContainsKey(eventType))
        {
            return;
        }
        List<OnEventHandler> eventListeners = listeners[eventType];
        HashSet<OnEventHandler> heard = new HashSet<OnEventHandler>(ReferenceEqualityComparer.Instance);
        OnEventHandler listener;
        while ((listener = eventListeners.Find(l => !heard.Contains(l))) != null)
        {
            heard.Add(listener);
            if (listener.Target is Object target && target == null)
            {
                eventListeners.Remove(listener);
                continue;
            }
            listener(eventType, sender, param);
        }
    }

    /// <summary>
    /// Drops the listeners of every event but the one given.
    /// </summary>
    public void RemoveAllExceptEvent(EVENT_TYPE eventType)
    {
        foreach (EVENT_TYPE key in new List<EVENT_TYPE>(listeners.Keys))
        {
            if (key != eventType)
            {
                listeners.Remove(key);
            }
        }
    }
}
