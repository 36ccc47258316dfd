/*
 * Keeps a static, lock-guarded table of value-change callbacks keyed by integer ids. Register
 * stores a handler and returns its id, and Unregister drops it. ValueChanged looks up an id and
 * calls that handler with name, row, column and value.
 */
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace App.Dynamic.Listeners
{
	internal static class ListenerRegistry
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static int Register(object handler)
		{
			object obj = ListenerRegistry.listeners;
			int result;
			lock (obj)
			{
				// Ids start at zero and rise under the lock, so no two handlers share one; a
				// removed id is never handed out again.
				int num = ListenerRegistry.nextId++;
				// A handler that is not a ValueChangedHandler throws here, after nextId has
				// already advanced.
				ListenerRegistry.listeners.Add(num, (ValueChangedHandler)handler);
				result = num;
			}
			return result;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static void Unregister(int id)
		{
			object obj = ListenerRegistry.listeners;
			lock (obj)
			{
				ListenerRegistry.listeners.Remove(id);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static void ValueChanged(object value, int row, int col, object name, int listenerId)
		{
			object obj = ListenerRegistry.listeners;
			ValueChangedHandler valueChangedHandler;
			lock (obj)
			{
				if (!ListenerRegistry.listeners.TryGetValue(listenerId, out valueChangedHandler))
				{
					// An unknown or removed id is ignored without error.
					return;
				}
			}
			// The lock is released before the call, so the handler runs without it and may still
			// fire once just after another thread unregisters it.
			valueChangedHandler((string)name, row, col, value);
		}

		private static readonly Dictionary<int, ValueChangedHandler> listeners = new Dictionary<int, ValueChangedHandler>();

		private static int nextId;
	}
}
