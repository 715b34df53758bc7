namespace BackgroundTasks.Exceptions;

/// <summary>
/// Exception thrown when trying to start a new task during manager shutdown or after it has been cancelled.
/// </summary>
public class TaskManagerShutdownException : TaskManagerException
{
    /// <summary>
    /// Takes no arguments because the message is fixed and no task ID applies.
    /// </summary>
    public TaskManagerShutdownException()
        : base("Cannot start new tasks; the TaskManager is shutting down or has been cancelled.")
    {
    }
}
