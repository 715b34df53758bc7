#nullable disable

using BackgroundTasks;
using BackgroundTasks.Abstractions;
using BackgroundTasks.Events;
using BackgroundTasks.Models;

namespace welveren.DataManagement;

/// <summary>
/// Holds one lazily computed value produced by a background task; the value, the running task and
/// the pending promise are only changed under _lock.
/// </summary>
public sealed class CachedValue<T> : IDisposable where T : class
{
    #region Members

    private readonly object _lock = new object();
    private readonly ITaskManager _taskManager;
    private readonly IBackgroundTaskFactory _taskFactory;

    // Кэшированное значение (потокобезопасный доступ через lock)
    private T? _cachedValue;

    // Текущая задача на пересчет
    private IBackgroundTask? _currentCalculationTask;

    // Обещание для клиентов, ожидающих следующее значение
    private TaskCompletionSource<T>? _nextValuePromise;

    #endregion

    #region Props

    public T? Value
    {
        get
        {
            lock (_lock)
            {
                // Ленивая инициализация
                if (_cachedValue == null && _currentCalculationTask == null)
                {
                    // Reading Value never blocks; the first read with nothing cached and nothing
                    // running starts a calculation and returns null.
                    StartCalculation();
                }
                return _cachedValue;
            }
        }
        private set
        {
            lock (_lock)
            {
                // Dispose предыдущего значения если оно IDisposable
                if (!ReferenceEquals(_cachedValue, value))
                {
                    // A replaced value is disposed here, so callers must not keep using an object
                    // after Invalidate or a newer result replaces it.
                    if (_cachedValue is IDisposable disposable)
                    {
                        disposable.Dispose();
                    }
                }
                _cachedValue = value;
            }
        }
    }

    #endregion

    #region Events

    public event Action? CalculationStarted;
    public event Action<T>? CalculationCompleted;
    public event Action<Exception>? CalculationFailed;

    #endregion

    #region Init

    public CachedValue(ITaskManager taskManager, IBackgroundTaskFactory taskFactory)
    {
        _taskManager = taskManager;
        _taskFactory = taskFactory;

        _taskManager.TaskStarted += OnTaskStarted;
        _taskManager.TaskCompleted += OnTaskCompleted;
        _taskManager.TaskFailed += OnTaskFailed;
    }

    #endregion

    #region Methods

    /// <summary>
    /// Получить значение из кэша или дождаться пересчета
    /// </summary>
    public Task<T> GetValueAsync()
    {
        lock (_lock)
        {
            // Быстрый путь - есть кэшированное значение, которое было присвоено в Value
            if (Value != null)
            {
                // The lock is re-entrant, so reading Value inside it is allowed; a null cache
                // falls through and may start a calculation from the getter.
                return Task.FromResult(Value);
            }

            // Создаем promise если его еще нет
            var promise = _nextValuePromise ??= new TaskCompletionSource<T>();

            // Запускаем задачу если она не выполняется
            if (_currentCalculationTask == null)
            {
                StartCalculation();
            }

            // All callers that arrive while the same calculation runs share this one promise.
            // The promise is taken before the start: a calculation that ends at once clears the field.
            return promise.Task;
        }
    }

    /// <summary>
    /// Инвалидировать кэш; выполняющийся пересчет перезапускается
    /// </summary>
    public void Invalidate()
    {
        lock (_lock)
        {
            // Удаляем кэшированное значение
            bool isCalculating = _currentCalculationTask != null;
            // Value is cleared before the restart so readers get null rather than a stale result.
            Value = null;

            // Перезапускаем пересчет, если он уже выполнялся
            if (isCalculating)
            {
                // When nothing was running, no new calculation starts here; the next read of Value
                // or GetValueAsync starts it.
                StartCalculation();
            }
        }
    }

    /// <summary>
    /// Запуск фоновой задачи для пересчета с отменой предыдущих задач в этом контексте
    /// </summary>
    private void StartCalculation()
    {
        // CancelOthers makes the manager cancel earlier tasks, so only the newest calculation can
        // match _currentCalculationTask.
        var options = new TaskRunOptions { CancelOthers = true };

        _taskManager.RunTask(_taskFactory, options, metadata =>
        {
            // The task is recorded in a callback, so events for a task not yet recorded here fail
            // the id check and are ignored.
            _currentCalculationTask = metadata.Task;
        }
        );
    }

    private void OnTaskStarted(object? sender, TaskStartedEventArgs e)
    {
        lock (_lock)
        {
            // Events from every task of the shared manager arrive here; only the current task's id
            // is acted on.
            if (_currentCalculationTask?.Id == e.Metadata.TaskId)
            {
                CalculationStarted?.Invoke();
            }
        }
    }

    private void OnTaskCompleted(object? sender, TaskCompletedEventArgs e)
    {
        T completed = null;
        lock (_lock)
        {
            if (_currentCalculationTask?.Id == e.Metadata.TaskId)
            {
                // Приводим результат к типу T
                if (e.Metadata.Result is T result)
                {
                    // Обновляем кэшированное значение
                    Value = result;

                    // Завершаем promise для ожидающих клиентов
                    _nextValuePromise?.SetResult(result);
                    // The promise is cleared so the next GetValueAsync after an invalidation waits
                    // for a fresh calculation.
                    _nextValuePromise = null;

                    // Логируем в событие
                    completed = result;
                }
                else
                {
                    // Неправильный тип результата
                    var ex = new InvalidCastException(
                        $"Task result type mismatch. Expected '{typeof(T).Name}', " +
                        $"but got '{e.Metadata.Result?.GetType().Name ?? "null"}'.");

                    // On a result of the wrong type the cache and the pending promise are left as
                    // they were; only the event is raised.
                    CalculationFailed?.Invoke(ex);
                }

                _currentCalculationTask = null;
            }
        }
        // Raised after the lock is released: a handler that waits for a lock whose holder reads Value would deadlock.
        if (completed != null)
            CalculationCompleted?.Invoke(completed);
    }

    private void OnTaskFailed(object? sender, TaskFailedEventArgs e)
    {
        lock (_lock)
        {
            if (_currentCalculationTask?.Id == e.Metadata.TaskId)
            {
                // Ошибка при выполнении пересчета
                CalculationFailed?.Invoke(e.Metadata.Exception);
                FailPromise(e.Metadata.Exception);
                // Clearing the task lets the next read or GetValueAsync start a new calculation.
                _currentCalculationTask = null;
            }
        }
    }

    private void FailPromise(Exception ex)
    {
        if (_nextValuePromise != null)
        {
            _nextValuePromise.SetException(ex);
            _nextValuePromise = null;
        }
    }

    public void Dispose()
    {
        // Handlers are removed first so no completion can store a value after disposal clears it.
        _taskManager.TaskStarted -= OnTaskStarted;
        _taskManager.TaskCompleted -= OnTaskCompleted;
        _taskManager.TaskFailed -= OnTaskFailed;

        // Очищаем кэш (вызывает Dispose в T, если нужно)
        Value = null;

        // Отменяем текущую задачу
        if (_currentCalculationTask != null)
        {
            _taskManager.CancelTask(_currentCalculationTask.Id);
        }

        // Отменяем ожидающие promise
        if (_nextValuePromise != null)
        {
            // Waiting callers see a cancelled task rather than waiting forever.
            _nextValuePromise.SetCanceled();
            _nextValuePromise = null;
        }
    }

    #endregion
}
