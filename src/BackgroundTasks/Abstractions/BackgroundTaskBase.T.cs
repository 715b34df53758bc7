using BackgroundTasks.Models;

namespace BackgroundTasks.Abstractions;

/// <summary>
/// An abstract base class for background tasks that return a value of type <typeparamref name="TResult"/>.
/// </summary>
/// <typeparam name="TResult">The type of the task's result.</typeparam>
public abstract class BackgroundTaskBase<TResult> : IBackgroundTask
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
    /// Executes the background task's logic and returns a typed result.
    /// </summary>
    /// <param name="progress">A progress reporter to report execution status.</param>
    /// <param name="cancellationToken">A token to monitor for cancellation requests.</param>
    /// <returns>A Task representing the asynchronous execution that results in <typeparamref name="TResult"/>.</returns>
    public abstract Task<TResult> ExecuteAsync(IProgress<TaskProgressReport> progress, CancellationToken cancellationToken);

    /// <summary>
    /// Executes the task and returns its result as an object.
    /// This implementation delegates to the typed <see cref="ExecuteAsync"/> method.
    /// </summary>
    public async Task<object?> ExecuteAndGetResultAsync(IProgress<TaskProgressReport> progress, CancellationToken cancellationToken)
    {
        // The typed result is boxed to object, so a value-type TResult arrives as a boxed copy,
        // and a null TResult looks the same as a task with no result.
        return await ExecuteAsync(progress, cancellationToken);
    }
}
