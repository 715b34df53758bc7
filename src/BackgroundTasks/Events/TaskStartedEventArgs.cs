using BackgroundTasks.Models;

namespace BackgroundTasks.Events;

/// <summary>
/// Event arguments for when a task has just started.
/// </summary>
public class TaskStartedEventArgs : TaskEventArgs
{
    /// <summary>
    /// Adds nothing to the base; the type alone tells which stage fired.
    /// </summary>
    public TaskStartedEventArgs(TaskMetadata metadata) : base(metadata)
    {
    }
}
