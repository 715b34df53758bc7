using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Threading;

namespace Utils.Concurrency;

/// <summary>
/// Lets an action run at most once per interval across threads; the first call always runs because
/// a stored time of zero means no run yet.
/// </summary>
public sealed class Throttler {
	private long _lastExecutionTicks;
	internal static readonly Stopwatch _stopwatch = Stopwatch.StartNew (); // Tracks time since creation
	private readonly long _intervalTicks;

	public Throttler (TimeSpan interval) {
		if (interval < TimeSpan.Zero) throw new ArgumentOutOfRangeException (nameof (interval));
		_intervalTicks = interval.Ticks;
	}

	public bool ShouldSkip () {
		long currentTicks = _stopwatch.Elapsed.Ticks;
		long lastExecution = Volatile.Read (ref _lastExecutionTicks);
		// Elapsed time is measured from the shared stopwatch, so with a 500 ms interval a call 300
		// ms after the last run is skipped.
		if (lastExecution != 0 && currentTicks - lastExecution < _intervalTicks)
			return true;
		// CAS: If value matches 'lastExecution', update to 'currentTicks' (returns false)
		bool updated = Interlocked.CompareExchange (
			ref _lastExecutionTicks,
			currentTicks,
			lastExecution) == lastExecution;
		// If another thread moved the timestamp first, only that thread runs; this one reports a
		// skip.
		return !updated;
	}
}

/// <summary>
/// Keeps one timestamp per key, so different keys never throttle each other, and entries are never
/// removed.
/// </summary>
public sealed class Throttler<TKey> {
	private readonly TimeSpan _interval;
	private readonly
		ConcurrentDictionary<TKey, ThrottlerState> _states
		= new ();

	// No dispose needed: Throttler<TKey> doesn't own _states or the static stopwatch.

	public Throttler (TimeSpan interval) {
		if (interval < TimeSpan.Zero) throw new ArgumentOutOfRangeException (nameof (interval));
		_interval = interval;
	}

	/// <summary>
	/// Checks if the key should be skipped based on the interval.
	/// </summary>
	/// <param name="key">The unique key (e.g., resource ID, source path).</param>
	public bool ShouldSkip (TKey key) {
		// Get or create state for the key
		var state = _states.GetOrAdd (key, _ => new ThrottlerState ());

		long currentTicks = Throttler._stopwatch.Elapsed.Ticks;
		long lastExecution = Volatile.Read (ref state.LastExecutionTicks);

		// A new key's state starts at zero, which means no run yet, so its first call always runs.
		if (lastExecution != 0 && currentTicks - lastExecution < _interval.Ticks)
			return true;

		// Attempt atomic update; skip if another thread beat us
		return Interlocked.CompareExchange (
			ref state.LastExecutionTicks,
			currentTicks,
			lastExecution) != lastExecution;
	}

	private sealed class ThrottlerState {
		public long LastExecutionTicks;
	}
}
