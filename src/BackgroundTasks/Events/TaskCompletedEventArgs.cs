using BackgroundTasks.Models;

namespace BackgroundTasks.Events;

/// <summary>
/// Event arguments for when a task has completed successfully.
/// </summary>
public class TaskCompletedEventArgs : TaskEventArgs
{
    /// <summary>
    /// The outcome is read from Metadata.Result, not from this type.
    /// </summary>
    public TaskCompletedEventArgs(TaskMetadata metadata) : base(metadata)
    {
    }
}
