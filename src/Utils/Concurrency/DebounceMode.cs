namespace Utils.Concurrency;

/// <summary>
/// Debouncing is 0 and so is the default when no mode is set.
/// </summary>
public enum DebounceMode
{
    /// <summary>
    /// UI event handling
    /// </summary>
    Debouncing = 0,

    /// <summary>
    /// Data processing: react to the first event to provide immediate feedback, then suppress subsequent events
    /// </summary>
    Hybrid
}
