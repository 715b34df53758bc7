using System;

namespace BackgroundTasks.Exceptions;

/// <summary>
/// Exception thrown when attempting to add a task with an ID that already exists.
/// </summary>
public class DuplicateTaskIdException : TaskManagerException
{
    /// <summary>
    /// Gets the duplicate task ID.
    /// </summary>
    public Guid DuplicateId { get; }

    /// <summary>
    /// Initializes a new instance of the <see cref="DuplicateTaskIdException"/> class.
    /// </summary>
    /// <param name="duplicateId">The duplicate task ID.</param>
    public DuplicateTaskIdException(Guid duplicateId)
        : base($"A task with the same ID '{duplicateId}' is already running.")
    {
        // Kept as a property so handlers can read the conflicting ID without parsing the message
        // text.
        DuplicateId = duplicateId;
    }
}
