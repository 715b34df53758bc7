using System;

namespace BackgroundTasks.Exceptions;

/// <summary>
/// Base class for all exceptions thrown by the TaskManager.
/// </summary>
public abstract class TaskManagerException : Exception
{
    /// <summary>
    /// Protected constructors keep this type abstract, so catching TaskManagerException catches
    /// every manager-specific error.
    /// </summary>
    protected TaskManagerException(string message) : base(message)
    {
    }

    /// <summary>
    /// Used when an underlying exception must be kept as the inner exception.
    /// </summary>
    protected TaskManagerException(string message, Exception innerException) : base(message, innerException)
    {
    }
}
