using BackgroundTasks.Abstractions;

namespace BackgroundTasks.Models;

/// <summary>
/// Represents the public information about a background task managed by the TaskManager.
/// </summary>
public class TaskMetadata
{
    /// <summary>
    /// The unique instance identifier of the task.
    /// </summary>
    public Guid TaskId { get; }

    /// <summary>
    /// The identifier for the task's type, used for categorization.
    /// </summary>
    public Guid TypeId { get; }

    /// <summary>
    /// The execution options the task was started with.
    /// </summary>
    public TaskRunOptions Options { get; }

    /// <summary>
    /// The current status of the task.
    /// </summary>
    public TaskStatus Status { get; internal set; }

    /// <summary>
    /// The time when the task was started (UTC).
    /// </summary>
    public DateTime StartTime { get; }

    /// <summary>
    /// The time when the task completed, faulted, or was cancelled (UTC).
    /// Null if the task has not finished.
    /// </summary>
    public DateTime? FinishTime { get; internal set; }

    /// <summary>
    /// The underlying task instance. Provides direct access for advanced scenarios.
    /// </summary>
    public IBackgroundTask Task { get; }

    /// <summary>
    /// The result of the task upon successful completion. Null for non-generic tasks or if not yet completed.
    /// </summary>
    public object? Result { get; internal set; }
    
    /// <summary>
    /// The exception that caused the task to fail. Null if the task is still running or succeeded.
    /// </summary>
    public Exception? Exception { get; internal set; }

    // Internal state for management purposes.
    internal CancellationTokenSource CancellationTokenSource { get; }
    /// <summary>
    /// Set after construction, so it stays null until the caller assigns the running task; reading
    /// it earlier yields null despite the non-nullable type.
    /// </summary>
    internal Task ExecutionTask { get; set; } = null!;

    /// <summary>
    /// Id and TypeId are copied from the task once, so later changes on the task object do not show
    /// here. Status starts as Running and StartTime is taken now, so metadata is created only when
    /// execution begins.
    /// </summary>
    internal TaskMetadata(IBackgroundTask task, TaskRunOptions options, CancellationTokenSource cts)
    {
        TaskId = task.Id;
        TypeId = task.TypeId;
        Options = options;
        Task = task;
        CancellationTokenSource = cts;
        Status = TaskStatus.Running;
        // UTC keeps StartTime comparable with FinishTime regardless of the machine's time zone.
        StartTime = DateTime.UtcNow;
    }
}
