using BackgroundTasks.Models;

namespace BackgroundTasks.Events;

/// <summary>
/// Base class for event arguments related to background tasks.
/// </summary>
public abstract class TaskEventArgs : EventArgs
{
    /// <summary>
    /// Every lifecycle event carries the same live metadata object, so Status and Result can differ
    /// from their values when the event fired.
    /// </summary>
    protected TaskEventArgs(TaskMetadata metadata)
    {
        Metadata = metadata;
    }

    /// <summary>
    /// Gets the metadata of the task that triggered the event.
    /// </summary>
    public TaskMetadata Metadata { get; }
}
