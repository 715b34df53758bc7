using System;

namespace BackgroundTasks.Exceptions;

/// <summary>
/// Exception thrown when a task fails with an unhandled exception.
/// </summary>
public class TaskFailedException : TaskManagerException
{
    /// <summary>
    /// Gets the ID of the task that failed.
    /// </summary>
    public Guid FailedTaskId { get; }

    /// <summary>
    /// Initializes a new instance of the <see cref="TaskFailedException"/> class.
    /// </summary>
    /// <param name="taskId">The ID of the failed task.</param>
    /// <param name="innerException">The exception that occurred during task execution.</param>
    public TaskFailedException(Guid taskId, Exception innerException)
        : base($"The task with ID '{taskId}' failed during execution. See inner exception for details.", innerException)
    {
        // The original failure travels as InnerException; this ID says which task it came from.
        FailedTaskId = taskId;
    }
}
