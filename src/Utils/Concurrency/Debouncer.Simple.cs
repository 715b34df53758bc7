namespace Utils.Concurrency;

/// <summary>
/// A simple, non-generic wrapper for <see cref="Debouncer{T}"/>. This class does not carry any argument.
/// It is ideal for debouncing actions like handling application resize or scroll events.
/// </summary>
/// <remarks>
/// This class is a convenient shorthand for <c>new Debouncer&lt;object?&gt;(_ => action(), ...)</c>.
/// It simplifies the code when the action does not need the parameter passed to Invoke.
/// </remarks>
public sealed class Debouncer(Action action, TimeSpan interval, DebounceMode mode = DebounceMode.Hybrid)
    : Debouncer<object?>(_ => action(), interval, mode)
{
    /// <summary>
    /// Invokes the action once, with debouncing logic applied.
    /// </summary>
    public void Invoke()
    {
        // Null is passed only to satisfy the base signature; the wrapped action ignores it.
        base.Invoke(null!);
    }
}
