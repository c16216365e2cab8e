using System;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Static class to handle event broadcasting and automatic listener registration management
/// </summary>
static public class Messenger
{
	#region Listener Management

	/// <summary>
	/// Register a listener for an event identified by a string.
	/// </summary>
	/// <param name="eventType">String to identify the event.</param>
	/// <param name="handler">Listener to be called when the event is broadcast.</param>
	static public void AddListener(string eventType, Action handler)
	{
		// Listeners are kept by event name. The parameterless Broadcast overloads fetch them as
		// Action, the type registered here.
		MessengerInternal.AddListener(eventType, handler);
	}

	/// <summary>
	/// Register a listener with a return value for an event identified by a string.
	/// </summary>
	/// <param name="eventType">String to identify the event.</param>
	/// <param name="handler">Listener to be called when the event is broadcast.</param>
	static public void AddListener<TReturn>(string eventType, Func<TReturn> handler)
	{
		// Reached only through the Broadcast overloads that take a returnCall, which fetch
		// Func<TReturn>. TReturn must be the same type on both sides.
		MessengerInternal.AddListener(eventType, handler);
	}

	/// <summary>
	/// Unregister a listener for an event identified by a string.
	/// </summary>
	/// <param name="eventType">String to identify the event.</param>
	/// <param name="handler">Listener to be removed.</param>
	static public void RemoveListener(string eventType, Action handler)
	{
		// Give the same method or delegate instance that was passed to AddListener, and keep add
		// and remove calls in matching pairs.
		MessengerInternal.RemoveListener(eventType, handler);
	}

	/// <summary>
	/// Unregister a listener with a return value for an event identified by a string.
	/// </summary>
	/// <param name="eventType">String to identify the event.</param>
	/// <param name="handler">Listener to be removed.</param>
	static public void RemoveListener<TReturn>(string eventType, Func<TReturn> handler)
	{
		MessengerInternal.RemoveListener(eventType, handler);
	}

	#endregion

	#region Event Broadcasting

	/// <summary>
	/// Send an event by a user supplied string, and name the mode by which to send it.
	/// </summary>
    static public void Broadcast(string eventType)
	{
		// Sends with MessengerInternal.DEFAULT_MODE. Call the overload with a MessengerMode to
		// choose the mode per broadcast.
		Broadcast(eventType, MessengerInternal.DEFAULT_MODE);
	}

	/// <param name="returnCall">Called to provide an object with returned info.</param>
	static public void Broadcast<TReturn>( string eventType, Action<TReturn> returnCall)
	{
		// Uses DEFAULT_MODE as well.
		Broadcast<TReturn>(eventType, returnCall, MessengerInternal.DEFAULT_MODE);
	}

	/// <summary>
	/// Send an event by a user supplied string.
	/// </summary>
	/// <param name="eventType">String to identify the event.</param>
	/// <param name="mode">The mode by which listeners are added.</param>
    static public void Broadcast(string eventType, MessengerMode mode)
	{
		// Runs before any listener and even when none is registered, so the mode is applied on
		// every broadcast.
		MessengerInternal.OnBroadcasting(eventType, mode);
		
		Action[] dels = MessengerInternal.GetInvocationList<Action>(eventType);

		// A null list means nothing was found for this name, and null entries are skipped.
		if (dels != null)
		{
			// Listeners run one after another in list order on the calling thread. An exception
			// from one stops the rest.
			foreach (Action del in dels)
			{
				if (del != null)
					del();
			}
		}
	}

	/// <summary>
	/// Send an event with a return value by a user supplied string.
	/// </summary>
	/// <param name="eventType">String to identify the event.</param>
	/// <param name="returnCall">Called to provide an object with returned info.</param>
	/// <param name="mode">The mode by which listeners are added.</param>
	static public void Broadcast<TReturn>(string eventType, Action<TReturn> returnCall,
		MessengerMode mode)
	{
		MessengerInternal.OnBroadcasting(eventType, mode);
		// Select is lazy, so calls interleave: listener 1, returnCall(r1), then listener 2,
		// returnCall(r2). With no listeners, returnCall never runs, and results are not collected.
		foreach (TReturn ret in MessengerInternal.GetInvocationList<Func<TReturn>>(eventType).
			Select(del => del())) {
			returnCall(ret);
		}
	}


	#endregion
}

/// <summary>
/// Event broadcaster.
/// </summary>
/// <typeparam name="T">Parameter type the listener expects.</typeparam>
static public class Messenger<T>
{
	#region Listener Management

	/// <summary>
	/// Register a listener for an event identified by a string.
	/// </summary>
	/// <param name="eventType">String to identify the event.</param>
	/// <param name="handler">Listener to be called when the event is broadcast.</param>
	public static void AddListener(string eventType, Action<T> handler)
	{
		// T must match on both sides. Messenger<int> listeners are fetched as Action<int>, while a
		// Messenger<long> broadcast asks for Action<long>.
		MessengerInternal.AddListener(eventType, handler);
	}

	/// <summary>
	/// Register a listener with a return value for an event identified by a string.
	/// </summary>
	/// <param name="eventType">String to identify the event.</param>
	/// <param name="handler">Listener to be called when the event is broadcast.</param>
	public static void AddListener<TReturn>(string eventType, Func<T, TReturn> handler)
	{
		MessengerInternal.AddListener(eventType, handler);
	}

	/// <summary>
	/// Unregister a listener for an event identified by a string.
	/// </summary>
	/// <param name="eventType">String to identify the event.</param>
	/// <param name="handler">Listener to be removed.</param>
	public static void RemoveListener(string eventType, Action<T> handler)
	{
		MessengerInternal.RemoveListener(eventType, handler);
	}

	/// <summary>
	/// Unregister a listener with a return value for an event identified by a string.
	/// </summary>
	/// <param name="eventType">String to identify the event.</param>
	/// <param name="handler">Listener to be removed.</param>
	public static void RemoveListener<TReturn>(string eventType, Func<T, TReturn> handler)
	{
		MessengerInternal.RemoveListener(eventType, handler);
	}

	#endregion

	#region Event Broadcasting

	/// <summary>
	/// Send an event by a user supplied string to those listening for typed T.
	/// </summary>
	/// <param name="eventType">String to identify the event.</param>
	/// <param name="arg1">Argument of type T.</param>
	public static void Broadcast(string eventType, T arg1)
	{
		// arg1 goes unchanged to every listener. A reference-type argument is shared, so a change
		// made by one listener is seen by the listeners after it.
		Broadcast(eventType, arg1, MessengerInternal.DEFAULT_MODE);
	}

	/// <summary>
	/// Send an event with a return value by a user supplied string to those listening for typed T.
	/// </summary>
	/// <param name="eventType">String to identify the event.</param>
	/// <param name="arg1">Argument of type T.</param>
	/// <param name="returnCall">Called to provide an object with returned info.</param>
	public static void Broadcast<TReturn>(string eventType, T arg1, Action<TReturn> returnCall)
	{
		// Uses DEFAULT_MODE.
		Broadcast<TReturn>(eventType, arg1, returnCall, MessengerInternal.DEFAULT_MODE);
	}

	/// <summary>
	/// Send an event by a user supplied string to those listening for typed T.
	/// </summary>
	/// <param name="eventType">String to identify the event.</param>
	/// <param name="arg1">Argument of type T.</param>
    /// <param name="mode">The mode by which listeners are added.</param>
    public static void Broadcast(string eventType, T arg1, MessengerMode mode)
    {
        MessengerInternal.OnBroadcasting(eventType, mode);
        // Runs in list order. An exception from one listener stops the rest.
        foreach (Action<T> del in MessengerInternal.GetInvocationList<Action<T>>(eventType))
        {
            del(arg1);
        }
    }

    /// <summary>
    /// Send an event by a user supplied string to those listening for typed T.
    /// </summary>
    /// <param name="eventType">String to identify the event.</param>
    /// <param name="arg1">Argument of type T.</param>
    /// <param name="returnCall">Called to provide an object with returned info.</param>
    /// <param name="mode">The mode by which listeners are added.</param>
    public static void Broadcast<TReturn>(string eventType, T arg1, Action<TReturn> returnCall,
        MessengerMode mode)
    {
        MessengerInternal.OnBroadcasting(eventType, mode);
        // Same interleaving as the parameterless version: each result reaches returnCall before
        // the next listener runs.
        foreach (TReturn ret in MessengerInternal.GetInvocationList<Func<T, TReturn>>(eventType).
            Select(del => del(arg1)))
        {
            returnCall(ret);
        }
    }

    #endregion
}

/// <summary>
/// Event broadcaster.
/// </summary>
/// <typeparam name="T">First parameter type the listener expects.</typeparam>
/// <typeparam name="U">Second parameter type the listener expects.</typeparam>
static public class Messenger<T, U>
{
    #region Listener Management

    /// <summary>
    /// Register a listener for an event identified by a string.
    /// </summary>
    /// <param name="eventType">String to identify the event.</param>
    /// <param name="handler">Listener to be called when the event is broadcast.</param>
    public static void AddListener(string eventType, Action<T, U> handler)
    {
        // Argument order is part of the match, because Action<int, string> and Action<string, int>
        // are different delegate types.
        MessengerInternal.AddListener(eventType, handler);
    }

    /// <summary>
    /// Register a listener with a return value for an event identified by a string.
    /// </summary>
    /// <param name="eventType">String to identify the event.</param>
    /// <param name="handler">Listener to be called when the event is broadcast.</param>
    public static void AddListener<TReturn>(string eventType, Func<T, U, TReturn> handler)
    {
        MessengerInternal.AddListener(eventType, handler);
    }

    /// <summary>
    /// Unregister a listener for an event identified by a string.
    /// </summary>
    /// <param name="eventType">String to identify the event.</param>
    /// <param name="handler">Listener to be removed.</param>
    public static void RemoveListener(string eventType, Action<T, U> handler)
    {
        MessengerInternal.RemoveListener(eventType, handler);
    }

    /// <summary>
    /// Unregister a listener with a return value for an event identified by a string.
    /// </summary>
    /// <param name="eventType">String to identify the event.</param>
    /// <param name="handler">Listener to be removed.</param>
    public static void RemoveListener<TReturn>(string eventType, Func<T, U, TReturn> handler)
    {
        MessengerInternal.RemoveListener(eventType, handler);
    }

    #endregion

    #region Event Broadcasting

    /// <summary>
    /// Send an event by a user supplied string to those listening for typed T and U.
    /// </summary>
    /// <param name="eventType">String to identify the event.</param>
    /// <param name="arg1">Argument of type T.</param>
    /// <param name="arg2">Argument of type U.</param>
    public static void Broadcast(string eventType, T arg1, U arg2)
    {
        // Uses DEFAULT_MODE.
        Broadcast(eventType, arg1, arg2, MessengerInternal.DEFAULT_MODE);
    }

    /// <summary>
    /// Send an event with a return value by a user supplied string to those listening for typed T and U.
    /// </summary>
    /// <param name="eventType">String to identify the event.</param>
    /// <param name="arg1">Argument of type T.</param>
    /// <param name="arg2">Argument of type U.</param>
    /// <param name="returnCall">Called to provide an object with returned info.</param>
    public static void Broadcast<TReturn>(string eventType, T arg1, U arg2, Action<TReturn> returnCall)
    {
        Broadcast<TReturn>(eventType, arg1, arg2, returnCall, MessengerInternal.DEFAULT_MODE);
    }

    /// <summary>
    /// Send an event by a user supplied string to those listening for typed T and U.
    /// </summary>
    /// <param name="eventType">String to identify the event.</param>
    /// <param name="arg1">Argument of type T.</param>
    /// <param name="arg2">Argument of type U.</param>
    /// <param name="mode">The mode by which listeners are added.</param>
    public static void Broadcast(string eventType, T arg1, U arg2, MessengerMode mode)
    {
        MessengerInternal.OnBroadcasting(eventType, mode);
        // Both arguments go to every listener in the same order. An exception stops the remaining
        // listeners.
        foreach (Action<T, U> del in MessengerInternal.GetInvocationList<Action<T, U>>(eventType))
        {
            del(arg1, arg2);
        }
    }

    /// <summary>
    /// Send an event with a return value by a user supplied string to those listening for typed T and U.
    /// </summary>
    /// <param name="eventType">String to identify the event.</param>
    /// <param name="arg1">Argument of type T.</param>
    /// <param name="arg2">Argument of type U.</param>
    /// <param name="returnCall">Called to provide an object with returned info.</param>
    /// <param name="mode">The mode by which listeners are added.</param>
    public static void Broadcast<TReturn>(string eventType, T arg1, U arg2, Action<TReturn> returnCall,
        MessengerMode mode)
    {
        MessengerInternal.OnBroadcasting(eventType, mode);
        // Each listener's result is handed to returnCall before the next listener runs.
        foreach (TReturn ret in MessengerInternal.GetInvocationList<Func<T, U, TReturn>>(eventType).
            Select(del => del(arg1, arg2)))
        {
            returnCall(ret);
        }
    }
    #endregion
}

/// <summary>
/// Event broadcaster.
/// </summary>
/// <typeparam name="T">First parameter type the listener expects.</typeparam>
/// <typeparam name="U">Second parameter type the listener expects.</typeparam>
/// <typeparam name="V">Third parameter type the listener expects.</typeparam>
static public class Messenger<T, U, V> {
	#region Listener Management

	/// <summary>
	/// Register a listener for an event identified by a string.
	/// </summary>
	/// <param name="eventType">String to identify the event.</param>
	/// <param name="handler">Listener to be called when the event is broadcast.</param>
	public static void AddListener(string eventType, Action<T, U, V> handler)
	{
		// All three type arguments, in order, must match the broadcasting side.
		MessengerInternal.AddListener(eventType, handler);
	}

	/// <summary>
	/// Register a listener with a return value for an event identified by a string.
	/// </summary>
	/// <param name="eventType">String to identify the event.</param>
	/// <param name="handler">Listener to be called when the event is broadcast.</param>
	public static void AddListener<TReturn>(string eventType, Func<T, U, V, TReturn> handler)
	{
		MessengerInternal.AddListener(eventType, handler);
	}

	/// <summary>
	/// Unregister a listener for an event identified by a string.
	/// </summary>
	/// <param name="eventType">String to identify the event.</param>
	/// <param name="handler">Listener to be removed.</param>
	public static void RemoveListener(string eventType, Action<T, U, V> handler)
	{
		MessengerInternal.RemoveListener(eventType, handler);
	}

	/// <summary>
	/// Unregister a listener with a return value for an event identified by a string.
	/// </summary>
	/// <param name="eventType">String to identify the event.</param>
	/// <param name="handler">Listener to be removed.</param>
	public static void RemoveListener<TReturn>(string eventType, Func<T, U, V, TReturn> handler)
	{
		MessengerInternal.RemoveListener(eventType, handler);
	}

	#endregion

	#region Event Broadcasting

	/// <summary>
    /// Send an event by a user supplied string to those listening for typed T, U, and V.
	/// </summary>
	/// <param name="eventType">String to identify the event.</param>
	/// <param name="arg1">Argument of type T.</param>
	/// <param name="arg2">Argument of type U.</param>
	/// <param name="arg3">Argument of type V.</param>
	public static void Broadcast(string eventType, T arg1, U arg2, V arg3)
	{
		// Uses DEFAULT_MODE.
		Broadcast(eventType, arg1, arg2, arg3, MessengerInternal.DEFAULT_MODE);
	}

	/// <summary>
    /// Send an event with a return value by a user supplied string to those listening for typed T, U, and V.
	/// </summary>
	/// <param name="eventType">String to identify the event.</param>
	/// <param name="arg1">Argument of type T.</param>
	/// <param name="arg2">Argument of type U.</param>
	/// <param name="arg3">Argument of type V.</param>
	/// <param name="returnCall">Called to provide an object with returned info.</param>
	public static void Broadcast<TReturn>(string eventType, T arg1, U arg2, V arg3, Action<TReturn> returnCall)
	{
		Broadcast<TReturn>(eventType, arg1, arg2, arg3, returnCall, MessengerInternal.DEFAULT_MODE);
	}

	/// <summary>
    /// Send an event by a user supplied string to those listening for typed T, U, and V.
	/// </summary>
	/// <param name="eventType">String to identify the event.</param>
	/// <param name="arg1">Argument of type T.</param>
	/// <param name="arg2">Argument of type U.</param>
	/// <param name="arg3">Argument of type V.</param>
    /// <param name="mode">The mode by which listeners are added.</param>
    public static void Broadcast(string eventType, T arg1, U arg2, V arg3, MessengerMode mode)
    {
        MessengerInternal.OnBroadcasting(eventType, mode);
        // Runs in list order. An exception from one listener stops the rest.
        foreach (Action<T, U, V> del in MessengerInternal.GetInvocationList<Action<T, U, V>>(eventType))
        {
            del(arg1, arg2, arg3);
        }
    }

    /// <summary>
    /// Send an event with a return value by a user supplied string to those listening for typed T, U, and V.
    /// </summary>
    /// <param name="eventType">String to identify the event.</param>
    /// <param name="arg1">Argument of type T.</param>
    /// <param name="arg2">Argument of type U.</param>
    /// <param name="arg3">Argument of type V.</param>
    /// <param name="returnCall">Called to provide an object with returned info.</param>
    /// <param name="mode">The mode by which listeners are added.</param>
    public static void Broadcast<TReturn>(string eventType, T arg1, U arg2, V arg3, Action<TReturn> returnCall,
        MessengerMode mode)
	{
        MessengerInternal.OnBroadcasting(eventType, mode);
        // Each listener's result is handed to returnCall before the next listener runs.
        foreach (TReturn ret in MessengerInternal.GetInvocationList<Func<T, U, V, TReturn>>(eventType).
            Select(del => del(arg1, arg2, arg3)))
        {
            returnCall(ret);
        }
    }
    #endregion
}
