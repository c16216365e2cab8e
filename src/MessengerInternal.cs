using System;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Keeps the listeners of every event name for Messenger's typed overloads.
/// </summary>
static public class MessengerInternal
{
	/// <summary>
	/// One delegate per event name combines all its listeners; a name without listeners has no
	/// entry.
	/// </summary>
	static readonly Dictionary<string, Delegate> eventTable = new Dictionary<string, Delegate>();
	public const MessengerMode DEFAULT_MODE = MessengerMode.REQUIRE_LISTENER;

	/// <summary>
	/// All listeners of one event name share one signature.
	/// </summary>
	static public void AddListener(string eventType, Delegate listenerBeingAdded)
	{
		eventTable.TryGetValue(eventType, out var listeners);
		// Delegate types must match exactly: a listener of another delegate type throws even with
		// the same parameters.
		if (listeners != null && listeners.GetType() != listenerBeingAdded.GetType())
		{
			throw new InvalidOperationException(string.Format(
				"Listener for \"{0}\" is {1}, but the listeners already there are {2}.",
				eventType, listenerBeingAdded.GetType().Name, listeners.GetType().Name));
		}
		// Combining with null gives the new listener alone; adding the same listener twice makes
		// it run twice.
		eventTable[eventType] = Delegate.Combine(listeners, listenerBeingAdded);
	}

	static public void RemoveListener(string eventType, Delegate listenerBeingRemoved)
	{
		if (!eventTable.TryGetValue(eventType, out var listeners))
		{
			return;
		}
		// Removes the last matching occurrence; removing a listener that is not there leaves the
		// list unchanged.
		var remaining = Delegate.Remove(listeners, listenerBeingRemoved);
		if (remaining == null)
		{
			// Once the last listener goes, the name has no entry, so REQUIRE_LISTENER broadcasts
			// of it throw again.
			eventTable.Remove(eventType);
		}
		else
		{
			eventTable[eventType] = remaining;
		}
	}

	static public void OnBroadcasting(string eventType, MessengerMode mode)
	{
		if (mode == MessengerMode.REQUIRE_LISTENER && !eventTable.ContainsKey(eventType))
		{
			throw new InvalidOperationException(string.Format("Broadcasting \"{0}\" but no listener is registered.", eventType));
		}
	}

	/// <summary>
	/// Empty when nobody listens; throws when the listeners are not T.
	/// </summary>
	static public T[] GetInvocationList<T>(string eventType)
	{
		if (!eventTable.TryGetValue(eventType, out var listeners))
		{
			return new T[0];
		}
		if (!(listeners is T))
		{
			throw new InvalidOperationException(string.Format(
				"Broadcasting \"{0}\" as {1}, but its listeners are {2}.", eventType, typeof(T).Name, listeners.GetType().Name));
		}
		return listeners.GetInvocationList().Cast<T>().ToArray();
	}
}
