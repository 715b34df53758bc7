using BackgroundTasks.Models;

namespace BackgroundTasks.Events;

/// <summary>
/// Event arguments for when a new task is created and added to the manager.
/// </summary>
public class TaskCreatedEventArgs : TaskEventArgs
{
    /// <summary>
    /// Carries no extra data; the metadata holds everything known at creation.
    /// </summary>
    public TaskCreatedEventArgs(TaskMetadata metadata) : base(metadata)
    {
    }
}
