using BackgroundTasks.Models;

namespace BackgroundTasks.Abstractions;

/// <summary>
/// An abstract base class for background tasks that do not return a value.
/// It provides a default implementation of <see cref="IBackgroundTask.ExecuteAndGetResultAsync"/>
/// that calls <see cref="ExecuteAsync"/> and returns null.
/// </summary>
public abstract class BackgroundTaskBase : IBackgroundTask
{
    /// <summary>
    /// Gets the unique type identifier for the task.
    /// Must be implemented by derived classes.
    /// </summary>
    public abstract Guid TypeId { get; }

    /// <summary>
    /// Gets the unique instance identifier for this specific task execution.
    /// Generated upon creation.
    /// </summary>
    public Guid Id { get; } = Guid.NewGuid();

    /// <summary>
    /// Executes the background task's logic asynchronously.
    /// Must be implemented by derived classes.
    /// </summary>
    /// <param name="progress">A progress reporter to report execution status.</param>
    /// <param name="cancellationToken">A token to monitor for cancellation requests.</param>
    /// <returns>A Task representing the asynchronous execution.</returns>
    public abstract Task ExecuteAsync(IProgress<TaskProgressReport> progress, CancellationToken cancellationToken);

    /// <summary>
    /// Executes the task and returns a null result, as this task does not produce a value.
    /// </summary>
    public async Task<object?> ExecuteAndGetResultAsync(IProgress<TaskProgressReport> progress, CancellationToken cancellationToken)
    {
        // Faults and cancellation from ExecuteAsync pass through unchanged, because the await
        // rethrows them.
        await ExecuteAsync(progress, cancellationToken);
        // A null result is how callers tell a task that returns no value; a faulted run never gets
        // here.
        return null; // Non-generic tasks return null as their result.
    }
}
