using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Hands EVENT_TYPE notifications to the listeners registered for them (GameManager.Events; it sits on the
/// GameManager object). A listener is kept once per type, in the order added. A post goes to the listeners
/// registered when it starts, so a handler that adds or removes listeners changes only later posts.
/// Listeners whose object was destroyed are never called and are dropped.
/// </summary>
public class EventManager : MonoBehaviour
{
	private Dictionary<EVENT_TYPE, List<IListener>> listeners = new Dictionary<EVENT_TYPE, List<IListener>>();

	public void AddListener(EVENT_TYPE Event_Type, IListener Listener)
	{
		List<IListener> list;
		if (!listeners.TryGetValue(Event_Type, out list))
		{
			list = new List<IListener>();
			listeners.Add(Event_Type, list);
		}
		list.RemoveAll(isDestroyed);
		if (!list.Contains(Listener))
		{
			list.Add(Listener);
		}
	}

	/// <summary>Drops every listener of this type.</summary>
	public void RemoveEvent(EVENT_TYPE Event_Type)
	{
		listeners.Remove(Event_Type);
	}

	/// <summary>Each listener of this type, in the order added.</summary>
	public void PostNotification(EVENT_TYPE Event_Type, Component Sender)
	{
		List<IListener> list;
		if (!listeners.TryGetValue(Event_Type, out list))
		{
			return;
		}
		list.RemoveAll(isDestroyed);
		foreach (IListener listener in list.ToArray())
		{
			if (!isDestroyed(listener))
			{
				listener.OnEvent(Event_Type, Sender);
			}
		}
	}

	/// <summary>Only the given listener (Masa hands the turn or the guess to one gamer), if it is registered
	/// for this type.</summary>
	public void PostNotification(EVENT_TYPE Event_Type, Component Sender, IListener Listener)
	{
		List<IListener> list;
		if (listeners.TryGetValue(Event_Type, out list) && list.Contains(Listener) && !isDestroyed(Listener))
		{
			Listener.OnEvent(Event_Type, Sender);
		}
	}

	private static bool isDestroyed(IListener listener)
	{
		Object o = listener as Object;
		return !ReferenceEquals(o, null) && o == null;
	}
}
