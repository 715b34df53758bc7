using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using BackgroundTasks.Abstractions;
using BackgroundTasks.Events;
using BackgroundTasks.Exceptions;
using BackgroundTasks.Models;
using TaskStatus = BackgroundTasks.Models.TaskStatus;

namespace BackgroundTasks
{
    /// <summary>
    /// A robust, generic, and reusable class for managing background tasks.
    /// This class follows the Single Responsibility Principle, Dependency Inversion Principle,
    /// and Open/Closed Principle.
    /// </summary>
    public class TaskManager : ITaskManager, IDisposable
    {
        /// <summary>
        /// Occurs when a new task is added to the manager and is ready to be started.
        /// </summary>
        public event EventHandler<TaskCreatedEventArgs> TaskCreated;

        /// <summary>
        /// Occurs when a task's execution begins.
        /// </summary>
        public event EventHandler<TaskStartedEventArgs> TaskStarted;

        /// <summary>
        /// Occurs when a task reports a progress update.
        /// </summary>
        public event EventHandler<TaskProgressChangedEventArgs> TaskProgressChanged;

        /// <summary>
        /// Occurs when a task completes its execution successfully.
        /// </summary>
        public event EventHandler<TaskCompletedEventArgs> TaskCompleted;

        /// <summary>
        /// Occurs when a task terminates due to an unhandled exception.
        /// </summary>
        public event EventHandler<TaskFailedEventArgs> TaskFailed;

        /// <summary>
        /// Occurs when a task's cancellation is requested.
        /// </summary>
        public event EventHandler<TaskCancellationRequestedEventArgs> TaskCancellationRequested;

        /// <summary>
        /// Occurs when a task is confirmed to be cancelled.
        /// </summary>
        public event EventHandler<TaskCancelledEventArgs> TaskCancelled;

        // volatile tells the compiler to avoid certain memory optimizations that could break multithreaded access.
        private volatile IBackgroundTask _currentGlobalTask;
        /// <summary>
        /// Maximum number of finished tasks kept in history. 0 turns history off.
        /// </summary>
        private readonly int _completedTaskHistoryLimit;

        /// <summary>
        /// Gets whether the global task is currently running.
        /// </summary>
        public bool IsGlobalTaskRunning => CurrentGlobalTaskMetadata != null;

        /// <summary>
        /// Gets the metadata of the currently running global task, or null if no global task is running.
        /// </summary>
        public TaskMetadata CurrentGlobalTaskMetadata
        {
            get
            {
                // Read from the thread-safe dictionary, not the separate instance field.
                var task = _currentGlobalTask; // Read the backing field once for thread safety.
                // The field is copied into a local first, so the null check and the lookup use the
                // same task even if another thread clears the field in between.
                if (task == null) return null;

                // Returns null once the task has left _activeTasks, even if _currentGlobalTask has
                // not yet been cleared.
                _activeTasks.TryGetValue(task.Id, out var metadata);
                return metadata;
            }
        }

        private readonly object _globalTaskLock = new object();
        private readonly ConcurrentDictionary<Guid, TaskMetadata> _activeTasks = new ConcurrentDictionary<Guid, TaskMetadata>();
        private readonly ConcurrentDictionary<Guid, TaskMetadata> _completedTasks = new ConcurrentDictionary<Guid, TaskMetadata>();
        // Use a standard Queue for insertion order and wrap all access in locks.
        private readonly Queue<Guid> _completedTaskQueue = new Queue<Guid>();
        private readonly object _queueLock = new object();
        /// <summary>
        /// One lock object per task TypeId. RunTask calls for the same type are serialised, and
        /// different types never block each other.
        /// </summary>
        private readonly ConcurrentDictionary<Guid, object> _typeLocks = new ConcurrentDictionary<Guid, object>();
        private readonly CancellationTokenSource _masterCts = new CancellationTokenSource();

        /// <summary>
        /// Initializes a new instance of the <see cref="TaskManager"/> class.
        /// </summary>
        /// <param name="completedTaskHistoryLimit">The maximum number of completed tasks to keep in memory. Set to 0 to disable history tracking.</param>
        public TaskManager(int completedTaskHistoryLimit = 100)
        {
            if (completedTaskHistoryLimit < 0)
                throw new ArgumentOutOfRangeException(nameof(completedTaskHistoryLimit), "History limit cannot be negative.");
            _completedTaskHistoryLimit = completedTaskHistoryLimit;
        }

        /// <inheritdoc />
        public IBackgroundTask RunTask(IBackgroundTask task, TaskRunOptions options, Action<TaskMetadata> onTaskCreated = null)
        {
            // Wraps an existing instance so both overloads share one path. Running the same
            // instance twice ends in DuplicateTaskIdException.
            return RunTask(new InstantTaskFactory(task), options, onTaskCreated);
        }

        private class InstantTaskFactory : IBackgroundTaskFactory
        {
            private readonly IBackgroundTask _task;
            public Guid TypeId => _task.TypeId;

            public InstantTaskFactory(IBackgroundTask task)
            {
                _task = task;
            }

            public IBackgroundTask CreateTask()
            {
                return _task;
            }
        }

        /// <inheritdoc />
        public IBackgroundTask RunTask(IBackgroundTaskFactory factory, TaskRunOptions options, Action<TaskMetadata> onTaskCreated = null)
        {
            if (_masterCts.IsCancellationRequested)
            {
                throw new TaskManagerShutdownException();
            }

            // Get or create a lock specific to this task type.
            var typeLock = _typeLocks.GetOrAdd(factory.TypeId, _ => new object());

            lock (typeLock)
            {
                // The snapshot is taken inside the type lock, so another RunTask of the same type
                // cannot add a task between this check and the start below.
                var existingTasksOfType = _activeTasks.Values.Where(m => m.TypeId == factory.TypeId).ToList();

                // Check for scenarios where the new task should not be run
                // Scenario 1: CancelOthers is true, so we must cancel any currently running tasks of this type.
                if (options.CancelOthers)
                {
                    foreach (var metadata in existingTasksOfType)
                    {
                        CancelTask(metadata.TaskId); // Note: CancelTask is idempotent.
                    }
                }
                // Scenario 2: RunOnlyIfTypeUnique is true, but a task is already running and not cancelling.
                else if (options.RunOnlyIfTypeUnique)
                {
                    // Tasks that are already being cancelled do not block a new one, so a
                    // replacement can start while the old task is still shutting down.
                    if (existingTasksOfType.Any(m => !m.CancellationTokenSource.IsCancellationRequested))
                    {
                        return null; // Skip running this task.
                    }
                }

                // Create and add the new task inside the lock.
                var task = factory.CreateTask();
                return AddAndStartTask(task, options, onTaskCreated);
            }
        }

        private IBackgroundTask AddAndStartTask(IBackgroundTask task, TaskRunOptions options, Action<TaskMetadata> onTaskCreated = null)
        {
            // Handle global task enforcement BEFORE creating any resources.
            if (options.IsGlobal)
            {
                lock (_globalTaskLock)
                {
                    // A global task that is already cancelling does not block a new global task.
                    // The field is then moved to the new task before the old one has finished.
                    if (_currentGlobalTask != null && _activeTasks.TryGetValue(_currentGlobalTask.Id, out var existing) && !existing.CancellationTokenSource.IsCancellationRequested)
                    {
                        throw new GlobalTaskConflictException(_currentGlobalTask.Id);
                    }
                    _currentGlobalTask = task;
                }
            }

            // Linked to the master token, so Dispose reaches every task while each
            // task can still be cancelled on its own.
            var linkedCts = CancellationTokenSource.CreateLinkedTokenSource(_masterCts.Token);

            var metadata = new TaskMetadata(task, options, linkedCts);

            // If the id already exists, the global slot set above has already moved to this task.
            if (!_activeTasks.TryAdd(task.Id, metadata))
            {
                linkedCts.Dispose();
                // This only happens if a task factory returns the same instance twice.
                throw new DuplicateTaskIdException(task.Id);
            }

            // onTaskCreated and TaskCreated run on the calling thread inside the type lock, before
            // execution starts. An exception thrown here leaves the metadata in _activeTasks
            // without an execution task.
            if (onTaskCreated != null)
            {
                onTaskCreated(metadata);
            }

            OnTaskCreated(new TaskCreatedEventArgs(metadata));

            // Assign the task to the metadata object for later retrieval.
            metadata.ExecutionTask = ExecuteAndMonitorTaskAsync(metadata);

            return task;
        }

        /// <summary>
        /// Requests the cancellation of a specific, running task.
        /// This method is idempotent: calling it on an already-cancelling task has no effect.
        /// </summary>
        /// <param name="taskId">The unique identifier of the task to cancel.</param>
        public void CancelTask(Guid taskId)
        {
            if (_activeTasks.TryGetValue(taskId, out var metadata))
            {
                // Only raise the event and cancel if it's not already in a cancelling state.
                if (!metadata.CancellationTokenSource.IsCancellationRequested)
                {
                    // The event is raised before Cancel, so handlers see the task while its token
                    // is still not cancelled.
                    OnTaskCancellationRequested(new TaskCancellationRequestedEventArgs(metadata));
                    metadata.CancellationTokenSource.Cancel();
                }
            }
        }

        /// <summary>
        /// Cancels the currently running global task, if one exists.
        /// </summary>
        /// <returns>True if a global task was found and was in the process of being cancelled; otherwise, false.</returns>
        public bool CancelCurrentGlobalTask()
        {
            // Holding the global lock stops another global task from taking the slot between the
            // check and the cancel.
            lock (_globalTaskLock)
            {
                var globalTaskMetadata = CurrentGlobalTaskMetadata;
                if (globalTaskMetadata != null && !globalTaskMetadata.CancellationTokenSource.IsCancellationRequested)
                {
                    CancelTask(globalTaskMetadata.TaskId);
                    return true;
                }
                return false;
            }
        }

        /// <summary>
        /// Immediately requests the cancellation of all managed tasks.
        /// </summary>
        public void CancelAll()
        {
            // Cancels each running task; the master token stays live, so later RunTask calls work.
            foreach (var taskId in _activeTasks.Keys) CancelTask(taskId);
        }

        /// <summary>
        /// Immediately requests the cancellation of all tasks with the specified type ID.
        /// </summary>
        public void CancelAll(Guid tasksTypeId)
        {
            // The ids are copied to a list first, because cancellation handlers may change
            // _activeTasks while it is being walked.
            foreach (var taskId in _activeTasks.Values.Where(m => m.TypeId == tasksTypeId).Select(m => m.TaskId).ToList())
            {
                CancelTask(taskId);
            }
        }

        /// <summary>
        /// Retrieves metadata for a specific task, whether active or completed.
        /// </summary>
        public TaskMetadata GetTaskMetadata(Guid taskId)
        {
            if (_activeTasks.TryGetValue(taskId, out var metadata)) return metadata;
            if (_completedTasks.TryGetValue(taskId, out metadata)) return metadata;
            return null;
        }

        /// <summary>
        /// Retrieves metadata for all tasks (active and completed history).
        /// </summary>
        public IEnumerable<TaskMetadata> GetAllTasks()
        {
            return _activeTasks.Values.Concat(_completedTasks.Values).ToList();
        }

        public IEnumerable<TaskMetadata> GetAllTasks(Guid tasksTypeId)
        {
            var activeTasks = _activeTasks.Values.Where(m => m.TypeId == tasksTypeId);
            var inactiveTasks = _completedTasks.Values.Where(m => m.TypeId == tasksTypeId);

            return activeTasks.Concat(inactiveTasks).ToList();
        }

        /// <inheritdoc />
        public async Task<TResult> GetTaskResultAsync<TResult>(Guid taskId)
        {
            var metadata = GetTaskMetadata(taskId);
            if (metadata == null)
                throw new KeyNotFoundException($"Task with ID '{taskId}' was not found.");

            // Waits for the execution task. It never faults, because every exception is caught and
            // turned into a status inside ExecuteAndMonitorTaskAsync.
            await metadata.ExecutionTask;

            switch (metadata.Status)
            {
                case TaskStatus.Completed:
                    {
                        var result = metadata.Result;

                        if (result is TResult value)
                        {
                            return value;
                        }

                        // keine C#-Konvertierung versucht
                        // konnte das Objekt nicht zu TResult casten
                        // prüfe, ob TResult nullable (bei aktivierter NRT) ist
                        if (metadata.Result == null && default(TResult) == null)
                        {
                            return default;
                        }

                        throw new InvalidCastException($"Task result type mismatch. Expected '{typeof(TResult).Name}', but got '{metadata.Result?.GetType().Name ?? "null"}'.");
                    }

                case TaskStatus.Failed:
                    throw new TaskFailedException(metadata.TaskId, metadata.Exception);

                case TaskStatus.Cancelled:
                    throw new OperationCanceledException($"The task with ID '{taskId}' was cancelled.");

                default:
                    throw new InvalidOperationException($"The task is in an unknown or intermediate state: {metadata.Status}.");
            }
        }

        private async Task ExecuteAndMonitorTaskAsync(TaskMetadata metadata)
        {
            var stopwatch = System.Diagnostics.Stopwatch.StartNew();

            try
            {
                OnTaskStarted(new TaskStartedEventArgs(metadata));

                // Progress<T> posts reports to the synchronization context captured here, so on
                // the UI thread the handlers run on the UI thread.
                var progress = new Progress<TaskProgressReport>(report =>
                {
                    OnTaskProgressChanged(new TaskProgressChangedEventArgs(metadata, report));
                });

                object result = await metadata.Task.ExecuteAndGetResultAsync(progress, metadata.CancellationTokenSource.Token);

                stopwatch.Stop();
                metadata.Status = TaskStatus.Completed;
                metadata.Result = result;
                OnTaskCompleted(new TaskCompletedEventArgs(metadata));
            }
            catch (OperationCanceledException)
            {
                stopwatch.Stop();
                metadata.Status = TaskStatus.Cancelled;
                OnTaskCancelled(new TaskCancelledEventArgs(metadata));
            }
            catch (Exception ex)
            {
                stopwatch.Stop();
                metadata.Status = TaskStatus.Failed;
                metadata.Exception = ex;
                OnTaskFailed(new TaskFailedEventArgs(metadata));
            }
            finally
            {
                // The metadata moves from the active set to history before the global slot is
                // released. For a short time IsGlobalTaskRunning is false while _currentGlobalTask
                // is still set.
                if (_activeTasks.TryRemove(metadata.Task.Id, out var removedMetadata))
                {
                    removedMetadata.FinishTime = DateTime.UtcNow;
                    _completedTasks.TryAdd(metadata.Task.Id, removedMetadata);

                    // Enqueue the task ID and manage history under a lock.
                    lock (_queueLock)
                    {
                        _completedTaskQueue.Enqueue(metadata.Task.Id);
                    }
                    MaintainCompletedTaskHistory();
                }

                if (metadata.Options.IsGlobal)
                {
                    lock (_globalTaskLock)
                    {
                        // Cleared only if the slot still points to this task, so a newer global
                        // task that took the slot is not erased.
                        if (_currentGlobalTask?.Id == metadata.TaskId)
                        {
                            _currentGlobalTask = null;
                        }
                    }
                }

                // The linked source is disposed after it leaves the active set, so CancelTask can
                // no longer find it.
                metadata.CancellationTokenSource.Dispose();
            }
        }

        private void MaintainCompletedTaskHistory()
        {
            // If the limit is 0, it means cache is disabled, we should remove all if exist
            if (_completedTaskHistoryLimit == 0)
            {
                // With a limit of 0, each finished task is added and then removed straight away.
                _completedTasks.Clear();
                lock (_queueLock) { _completedTaskQueue.Clear(); }
                return;
            }

            lock (_queueLock)
            {
                // Oldest first. For example, with a limit of 100 and 101 ids queued, one id is
                // removed from both the queue and the dictionary.
                while (_completedTaskQueue.Count > _completedTaskHistoryLimit)
                {
                    if (_completedTaskQueue.Dequeue() is var oldestTaskId)
                    {
                        _completedTasks.TryRemove(oldestTaskId, out _);
                    }
                }
            }
        }

        // Protected virtual methods for raising events...
        protected virtual void OnTaskCreated(TaskCreatedEventArgs e) => TaskCreated?.Invoke(this, e);
        protected virtual void OnTaskStarted(TaskStartedEventArgs e) => TaskStarted?.Invoke(this, e);
        protected virtual void OnTaskProgressChanged(TaskProgressChangedEventArgs e) => TaskProgressChanged?.Invoke(this, e);
        protected virtual void OnTaskCompleted(TaskCompletedEventArgs e) => TaskCompleted?.Invoke(this, e);
        protected virtual void OnTaskFailed(TaskFailedEventArgs e) => TaskFailed?.Invoke(this, e);
        protected virtual void OnTaskCancellationRequested(TaskCancellationRequestedEventArgs e) => TaskCancellationRequested?.Invoke(this, e);
        protected virtual void OnTaskCancelled(TaskCancelledEventArgs e) => TaskCancelled?.Invoke(this, e);

        public void Dispose()
        {
            // Cancel is called before Dispose so that running tasks see cancellation. They may
            // still finish after this returns, and their linked sources are disposed later.
            _masterCts.Cancel();

            _masterCts.Dispose();
            GC.SuppressFinalize(this);
        }
    }
}
