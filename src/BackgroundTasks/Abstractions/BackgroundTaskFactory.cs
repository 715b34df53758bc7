using System;

namespace BackgroundTasks.Abstractions;

/// <summary>
/// A factory for creating instances of a background task.
/// </summary>
/// <typeparam name="TTask">The type of the background task this factory creates.</typeparam>
public class BackgroundTaskFactory<TTask> : IBackgroundTaskFactory
    where TTask : IBackgroundTask
{
    /// <summary>
    /// Called once for every CreateTask, so whether each task is new depends on this delegate.
    /// </summary>
    private readonly Func<TTask> _factoryFunc;

    public Guid TypeId { get; }

    /// <summary>
    /// Initializes a new instance of the <see cref="BackgroundTaskFactory{TTask}"/> class.
    /// </summary>
    /// <param name="typeId">The unique identifier for the type of task being created.</param>
    /// <param name="factoryFunc">A function that returns a new instance of the task when called.</param>
    public BackgroundTaskFactory(Guid typeId, Func<TTask> factoryFunc)
    {
        // TypeId is not checked against the TypeId of the tasks created, so the two can differ.
        TypeId = typeId;
        // Fails at construction rather than on the first CreateTask call.
        _factoryFunc = factoryFunc ?? throw new ArgumentNullException(nameof(factoryFunc));
    }

    /// <summary>
    /// Creates a new instance of the background task.
    /// </summary>
    /// <returns>A new <see cref="IBackgroundTask"/> instance.</returns>
    public IBackgroundTask CreateTask()
    {
        // No caching here: each call runs the delegate and returns whatever it gives.
        return _factoryFunc();
    }
}
