using System;

namespace BackgroundTasks.Abstractions
{
    /// <summary>
    /// Defines a contract for a factory capable of creating instances of <see cref="IBackgroundTask"/>.
    /// </summary>
    /// <remarks>
    /// <para>
    /// This interface enables dependency injection and promotes a composable, decoupled design.
    /// </para>
    /// <para>
    /// In a typical application, the UI layer uses an instance of this factory to start the task.
    /// It is instantiated in the composition root with a data context injected via constructor.
    /// After the task starts, the UI layer can subscribe to <see cref="ITaskManager"/> events and react to execution progress
    /// without any knowledge of the concrete task type or its underlying logic.
    /// </para>
    /// <para>
    /// When the task completes, the task implementation itself is responsible for populating the injected data context with results.
    /// </para>
    /// </remarks>
    public interface IBackgroundTaskFactory
    {
        /// <summary>
        /// Gets the unique type identifier for this specific kind of background task that the factory produces.
        /// </summary>
        Guid TypeId { get; }

        /// <summary>
        /// Creates a new instance of an <see cref="IBackgroundTask"/> with a unique identifier.
        /// </summary>
        /// <returns>A new background task instance, ready to be run.</returns>
        IBackgroundTask CreateTask();
    }
}
