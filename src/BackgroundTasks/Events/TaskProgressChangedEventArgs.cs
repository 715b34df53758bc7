using BackgroundTasks.Models;

namespace BackgroundTasks.Events;

/// <summary>
/// Event arguments for when a task reports progress.
/// </summary>
public class TaskProgressChangedEventArgs : TaskEventArgs
{
    /// <summary>
    /// The report comes from the task as it was sent; Percentage is not clamped here to 0–100.
    /// </summary>
    public TaskProgressChangedEventArgs(TaskMetadata metadata, TaskProgressReport progress) : base(metadata)
    {
        Progress = progress;
    }

    /// <summary>
    /// Gets the progress report from the task.
    /// </summary>
    public TaskProgressReport Progress { get; }
}
