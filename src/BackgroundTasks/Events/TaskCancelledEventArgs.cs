using BackgroundTasks.Models;

namespace BackgroundTasks.Events;

/// <summary>
/// Event arguments for when a task has been successfully cancelled.
/// </summary>
public class TaskCancelledEventArgs : TaskEventArgs
{
    /// <summary>
    /// Marks the end of a cancelled run, unlike the request event that comes before it.
    /// </summary>
    public TaskCancelledEventArgs(TaskMetadata metadata) : base(metadata)
    {
    }
}
