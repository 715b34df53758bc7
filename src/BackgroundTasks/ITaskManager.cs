using BackgroundTasks.Abstractions;
using BackgroundTasks.Events;
using BackgroundTasks.Models;

namespace BackgroundTasks;

/// <summary>
/// Defines the contract for managing the lifecycle of background tasks.
/// </summary>
public interface ITaskManager : IDisposable
{
    // Events published by the TaskManager
    event EventHandler<TaskCreatedEventArgs>? TaskCreated;
    /// <summary>
    /// Raised after TaskCreated for a task started by RunTask; a task ends with exactly one of
    /// TaskCompleted, TaskFailed or TaskCancelled.
    /// </summary>
    event EventHandler<TaskStartedEventArgs>? TaskStarted;
    /// <summary>
    /// Progress arrives through the IProgress passed to ExecuteAndGetResultAsync, so handlers may
    /// run on a thread other than the one that called RunTask.
    /// </summary>
    event EventHandler<TaskProgressChangedEventArgs>? TaskProgressChanged;
    event EventHandler<TaskCompletedEventArgs>? TaskCompleted;
    event EventHandler<TaskFailedEventArgs>? TaskFailed;
    /// <summary>
    /// Raised when cancellation is asked for; the task keeps running until it observes its token,
    /// so TaskCancelled or another final event may follow later.
    /// </summary>
    event EventHandler<TaskCancellationRequestedEventArgs>? TaskCancellationRequested;
    /// <summary>
    /// Separate from the request event: the end state is reported only once the task has actually
    /// stopped.
    /// </summary>
    event EventHandler<TaskCancelledEventArgs>? TaskCancelled;

    /// <summary>
    /// Whether there is currently a "global" task running.
    /// Global task is a task with <see cref="TaskRunOptions.IsGlobal"/> property set to true.
    /// </summary>
    bool IsGlobalTaskRunning { get; }
    
    /// <summary>
    /// The metadata of the currently running "global" task, or null if there is no "global" task running at the moment.
    /// "Global" task is a task with <see cref="TaskRunOptions.IsGlobal"/> property set to true.
    /// </summary>
    TaskMetadata? CurrentGlobalTaskMetadata { get; }

    /// <summary>
    /// Creates a new task instance using the provided factory and starts its execution in the background.
    /// </summary>
    /// <param name="factory">The factory responsible for creating the task instance.</param>
    /// <param name="onTaskCreated">An optional callback invoked when the task is created, for associating runtime data (e.g., a data context) with the task's metadata.</param>
    /// <returns>A reference to the newly created background task.</returns>
    IBackgroundTask RunTask(IBackgroundTaskFactory factory, TaskRunOptions options, Action<TaskMetadata>? onTaskCreated = null);

    /// <summary>
    /// Starts execution of an existing task instance in the background.
    /// </summary>
    /// <param name="task">The task instance to run.</param>
    /// <param name="onTaskCreated">An optional callback invoked upon task creation, for associating runtime data (e.g., a data context) with the task's metadata.</param>
    /// <returns>The same background task instance that was started.</returns>
    IBackgroundTask RunTask(IBackgroundTask task, TaskRunOptions options, Action<TaskMetadata>? onTaskCreated = null);

    /// <summary>
    /// Requests cancellation of the specified background task.
    /// </summary>
    /// <param name="taskId">The unique identifier of the task to cancel.</param>
    void CancelTask(Guid taskId);

    /// <summary>
    /// Requests cancellation of the currently running task
    /// as long as it has the <see cref="TaskRunOptions.IsGlobal"/> property set to true.
    /// </summary>
    /// <returns><c>true</c> if cancellation was requested, <c>false</c> if there is no global task currently running.</returns>
    bool CancelCurrentGlobalTask();

    /// <summary>
    /// Requests cancellation of all currently running background tasks.
    /// </summary>
    void CancelAll();

    /// <summary>
    /// Requests cancellation of all running background tasks of the specified type.
    /// </summary>
    /// <param name="tasksTypeId">The identifier of the task type to cancel.</param>
    void CancelAll(Guid tasksTypeId);

    /// <summary>
    /// Retrieves the metadata for the specified task.
    /// </summary>
    TaskMetadata? GetTaskMetadata(Guid taskId);

    /// <summary>
    /// Gets all metadata for all tasks.
    /// </summary>
    IEnumerable<TaskMetadata> GetAllTasks();

    /// <summary>
    /// Gets all metadata for tasks of the specified type.
    /// </summary>
    IEnumerable<TaskMetadata> GetAllTasks(Guid tasksTypeId);

    /// <summary>
    /// Gets the result of a running background the task.
    /// </summary>
    /// <remarks>
    /// Currently access the result via this method might be not only inconvenient, 
    /// but also not safe as it might create a race condition 
    /// in case if the tasks stores its result data in an object with a mutable state.
    /// </remarks>
    /// <typeparam name="TResult">The type of the task result.</typeparam>
    /// <param name="taskId">The unique identifier of the task.</param>
    /// <returns>The task result</returns>
    Task<TResult> GetTaskResultAsync<TResult>(Guid taskId);
}
