/*
 * Raises events without nesting them on one thread: an event fired while a handler is running is
 * queued, and the queue is drained after the outer handler returns.
 */
using System;
using System.Collections.Generic;
using System.Threading;

namespace MiscUtils;

public static class Event {
	public static void Fire<T> (this T t, EventHandler h, EventArgs e = null) where T : class {
		if (h != null)
			DoFire (() => h (t, e ?? EventArgs.Empty));
	}

	public static void Fire<T, TEventArgs> (this T t, EventHandler<TEventArgs> h, TEventArgs e) where T : class {
		if (h != null)
			DoFire (() => h (t, e));
	}

	static readonly ThreadLocal<bool> raiseEventFlag   = new (() => false);
	static readonly ThreadLocal<Queue<Action>> deferredEvents = new (() => new Queue<Action> ());

	static void DoFire (Action invoke) {
		if (raiseEventFlag.Value) {
			deferredEvents.Value.Enqueue (invoke);
		} else {
			raiseEventFlag.Value = true;
			try {
				invoke ();
			} finally {
				raiseEventFlag.Value = false;
			}

			// The flag is already cleared here, so an event fired by a queued handler runs at once
			// instead of being queued again.
			while (deferredEvents.Value.Count > 0)
				deferredEvents.Value.Dequeue ()();
		}
	}
}
