using BackgroundTasks.Models;

namespace BackgroundTasks.Events;

/// <summary>
/// Event arguments for when a task has failed with an unhandled exception.
/// </summary>
public class TaskFailedEventArgs : TaskEventArgs
{
    /// <summary>
    /// The error is read from Metadata.Exception, not from this type.
    /// </summary>
    public TaskFailedEventArgs(TaskMetadata metadata) : base(metadata)
    {
    }
}
