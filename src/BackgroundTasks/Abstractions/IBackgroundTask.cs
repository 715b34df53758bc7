using BackgroundTasks.Models;

namespace BackgroundTasks.Abstractions;

/// <summary>
/// Defines the core contract for an asynchronous background task.
/// </summary>
/// <remarks>
/// <para>
/// This is the foundational interface that must be implemented by any class that
/// encapsulates a long-running operation, such as file processing or data analysis.
/// </para>
/// <para>
/// It is the counterpart to <see cref="IBackgroundTaskFactory"/>.
/// While the factory interface is responsible for creating an instance of the task (decoupled from concrete type),
/// this interface defines the behavior of the task itself.
/// </para>
/// </remarks>
public interface IBackgroundTask
{
    /// <summary>
    /// Gets the unique identifier of the task.
    /// </summary>
    Guid Id { get; }

    /// <summary>
    /// Gets the task type unique identifier (the same as the type id of the factory class that created it).
    /// </summary>
    /// <remarks>
    /// This identifier is used, for example, in the <see cref="ITaskManager.CancelAll(System.Guid)"/>
    /// to cancel all currently running tasks of the specified type 
    /// in the situations when we don't have an access to the created task instances.
    /// </remarks>
    Guid TypeId { get; }
    
    /// <summary>
    /// Executes the background task.
    /// </summary>
    /// <param name="progress">Reporter for publishing execution progress.</param>
    /// <param name="cancellationToken">Token used to cancel the asynchronous task.</param>
    /// <returns>The result of the background task execution or <c>null</c> if the task produces no result.</returns>
    Task<object?> ExecuteAndGetResultAsync(IProgress<TaskProgressReport> progress, CancellationToken cancellationToken);
}
