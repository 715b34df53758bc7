using BackgroundTasks.Models;

namespace BackgroundTasks.Events;

/// <summary>
/// Event arguments for when cancellation has been requested for a task.
/// </summary>
public class TaskCancellationRequestedEventArgs : TaskEventArgs
{
    /// <summary>
    /// Raised when cancellation is asked for; the task may still be running afterwards.
    /// </summary>
    public TaskCancellationRequestedEventArgs(TaskMetadata metadata) : base(metadata)
    {
    }
}
