namespace BackgroundTasks;

/// <summary>
/// Specifies the behavior of the TaskManager when running a new task.
/// </summary>
public record TaskRunOptions
{
    /// <summary>
    /// If true, this task is treated as a global singleton.
    /// A global task runs exclusively, concurrently with other non-global tasks.
    /// There can only be one global task running at any time.
    /// </summary>
    public bool IsGlobal { get; init; } = false;

    /// <summary>
    /// If true, any existing tasks of the same TypeId will be cancelled before this one starts.
    /// </summary>
    public bool CancelOthers { get; init; } = false;

    /// <summary>
    /// If true, the task will not start if another one with the same TypeId is already running.
    /// This has no effect if CancelOthers is also true.
    /// </summary>
    public bool RunOnlyIfTypeUnique { get; init; } = false;

    /// <summary>
    /// A default set of options: not global, doesn't cancel others, and runs even if another task of the same type is active.
    /// </summary>
    public static TaskRunOptions Default => new();
}
