using System.Diagnostics;
using Timer = System.Threading.Timer;

namespace Utils.Concurrency;

/// <summary>
/// Creates a debounced wrapper around an action. The action will only be called after a specified time interval has passed without further invocations.
/// This class is thread-safe.
/// </summary>
/// <remarks>
/// Timing uses the stopwatch shared with Throttler. 
/// All methods are thread-safe using a lock. A leading call runs synchronously on the calling thread; a trailing call runs on a timer thread.
/// </remarks>
/// <param name="action">The action to execute after the debounce interval.</param>
/// <param name="interval">The minimum time interval between action calls.</param>
/// <param name="mode">The debouncing mode to use. Default is Hybrid.</param>
public class Debouncer<T>(Action<T> action, TimeSpan interval, DebounceMode mode = DebounceMode.Hybrid) : IDisposable
{
    /// <summary>
    /// The stopwatch is shared with Throttler, so tick values come from one monotonic clock across
    /// instances.
    /// </summary>
    private static readonly Stopwatch _stopwatch = Throttler._stopwatch;
    private readonly Action<T> _action = action ?? throw new ArgumentNullException(nameof(action));
    private readonly DebounceMode _mode = mode;
    /// <summary>
    /// Zero is allowed. In Hybrid mode, a zero interval makes every call run at once.
    /// </summary>
    private readonly TimeSpan _interval = interval < TimeSpan.Zero
        ? throw new ArgumentOutOfRangeException(nameof(interval), "Interval cannot be negative.")
        : interval;

    /// <summary>
    /// Starts at 0 while the stopwatch has already run, so the first Hybrid call normally runs
    /// immediately.
    /// </summary>
    private long _lastExecutionTicks; // Tracks the last execution time.
    private Timer? _trailingTimer;
    private T? _lastArgument;
    private bool _hasPendingTrailingCall;
    private readonly object _lock = new();

    /// <summary>
    /// Invokes the action once, with debouncing logic applied based on the selected <see cref="DebounceMode"/>.
    /// </summary>
    public void Invoke(T arg)
    {
        // The time is read before taking the lock. Waiting for the lock therefore does not move
        // the call later in time.
        long currentTime = _stopwatch.Elapsed.Ticks;

        lock (_lock)
        {
            // Only the newest argument is kept, so a trailing call always uses the latest one and
            // earlier arguments are dropped.
            _lastArgument = arg; // Always update to the most recent argument.

            if (_mode == DebounceMode.Debouncing)
            {
                // Trailing mode: Reset timer on every call. Action only executes after inactivity.
                _trailingTimer?.Dispose();
                // Each call replaces the timer, so the action runs only after a full interval with
                // no further calls.
                _trailingTimer = new Timer(_ => ExecuteTrailingCall(), null, _interval, Timeout.InfiniteTimeSpan);
            }
            else // Hybrid Mode
            {
                // For example, with a 300 ms interval, a call 100 ms after the last run is
                // deferred, while a call 300 ms or more after it runs now.
                if (currentTime - _lastExecutionTicks >= _interval.Ticks)
                {
                    // Interval has passed. Execute immediately (Leading Edge).
                    ExecuteLeadingCall(currentTime);
                }
                else
                {
                    // Interval has NOT passed. This call is throttled.
                    // Schedule a potential trailing call.
                    _hasPendingTrailingCall = true;
                    _trailingTimer?.Dispose();
                    // A new timer runs a full interval after this call, not after the last run.
                    _trailingTimer = new Timer(_ => ExecuteTrailingCall(), null, _interval, Timeout.InfiniteTimeSpan);
                }
            }
        }
    }

    /// <summary>
    /// Executes the action immediately (leading edge).
    /// Assumes the caller holds the lock.
    /// </summary>
    private void ExecuteLeadingCall(long executionTime)
    {
        // The action runs while the lock is held. A slow action blocks other Invoke calls, and the
        // action must not call Invoke on another thread and wait for it.
        _action(_lastArgument!);
        _lastExecutionTicks = executionTime;

        // Reset state after immediate execution.
        _hasPendingTrailingCall = false;
        // A leading run replaces any pending trailing run, so the same burst does not also fire
        // later.
        _trailingTimer?.Dispose();
        _trailingTimer = null;
    }

    /// <summary>
    /// Executes the action after the debounce interval.
    /// </summary>
    private void ExecuteTrailingCall()
    {
        // A timer that was disposed or replaced after it fired can still enter here. The pending
        // flag prevents a duplicate run in Hybrid mode.
        lock (_lock)
        {
            // Only execute if a call is pending (or always in Trailing mode).
            if (!_hasPendingTrailingCall && _mode != DebounceMode.Debouncing)
                return;

            // This runs on a thread-pool thread, so UI actions must marshal to their own thread.
            _action(_lastArgument!);
            // The cooldown is measured from this trailing run, so the next Invoke within the
            // interval is deferred again.
            _lastExecutionTicks = _stopwatch.Elapsed.Ticks; // Start the new cooldown period.

            // Clean up state.
            _hasPendingTrailingCall = false;
            _trailingTimer?.Dispose();
            _trailingTimer = null;
        }
    }

    /// <summary>
    /// Cleans up resources used by the debouncer, including any pending timers.
    /// </summary>
    public void Dispose()
    {
        lock (_lock)
        {
            // Disposal only cancels a pending run. A later Invoke still works and creates a new
            // timer.
            _trailingTimer?.Dispose();
            _trailingTimer = null;
        }
    }
}
