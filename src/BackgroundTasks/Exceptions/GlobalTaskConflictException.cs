using System;

namespace BackgroundTasks.Exceptions;

/// <summary>
/// Exception thrown when a new global task cannot be started because another global task is already running.
/// </summary>
public class GlobalTaskConflictException : TaskManagerException
{
    /// <summary>
    /// Gets the ID of the conflicting global task.
    /// </summary>
    public Guid ConflictingTaskId { get; }

    /// <summary>
    /// Initializes a new instance of the <see cref="GlobalTaskConflictException"/> class.
    /// </summary>
    /// <param name="conflictingTaskId">The ID of the global task that is blocking the new one.</param>
    public GlobalTaskConflictException(Guid conflictingTaskId)
        : base($"Cannot start a new global task. A global task with ID '{conflictingTaskId}' is already running.")
    {
        // This is the ID of the global task already running, not of the task that was refused.
        ConflictingTaskId = conflictingTaskId;
    }
}
