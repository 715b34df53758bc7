/*
 * Tests TaskManager by running small Job instances whose work is a delegate given inline, then
 * reading results, statuses, progress events and history back through each task's id. Every test
 * builds and disposes its own manager, so no state carries over between tests. Value makes a job
 * that returns a number at once. Endless makes a job that waits until its token is cancelled,
 * which lets cancellation and the single global-task slot be checked against a task that is still
 * running.
 */
using BackgroundTasks;
using BackgroundTasks.Abstractions;
using BackgroundTasks.Exceptions;
using BackgroundTasks.Models;
using Xunit;
using TaskStatus = BackgroundTasks.Models.TaskStatus;

namespace welveren.Tests.Libraries;

public class BackgroundTasksTests
{
	/// <summary>
	/// Two random type ids: jobs default to TypeA, and TypeB marks the jobs that cancel-by-type and
	/// the global-conflict check must tell apart.
	/// </summary>
	static readonly Guid TypeA = Guid.NewGuid(), TypeB = Guid.NewGuid();

	/// <summary>
	/// A minimal BackgroundTaskBase&lt;int&gt; whose TypeId and ExecuteAsync both come from the
	/// constructor, so each test states its behaviour in place.
	/// </summary>
	sealed class Job(Guid typeId, Func<IProgress<TaskProgressReport>, CancellationToken, Task<int>> body) : BackgroundTaskBase<int>
	{
		public override Guid TypeId => typeId;
		public override Task<int> ExecuteAsync(IProgress<TaskProgressReport> progress, CancellationToken ct) => body(progress, ct);
	}

	static Job Value(int v, Guid? type = null) => new(type ?? TypeA, (_, _) => Task.FromResult(v));
	/// <summary>
	/// Task.Delay with Timeout.Infinite ends only when ct is cancelled, so the job stays Running
	/// until then and ends by throwing; the return statement is never reached.
	/// </summary>
	static Job Endless(Guid? type = null) => new(type ?? TypeA, async (_, ct) => { await Task.Delay(Timeout.Infinite, ct); return 0; });

	[Fact]
	public async Task RunTask_GivesResultAndProgress()
	{
		using var tm = new TaskManager();
		// TrySetResult keeps the first reported percentage and ignores later reports instead of
		// throwing.
		var progress = new TaskCompletionSource<double>();
		tm.TaskProgressChanged += (_, e) => progress.TrySetResult(e.Progress.Percentage);
		var task = tm.RunTask(new Job(TypeA, (p, _) => { p.Report(new TaskProgressReport(50, "half")); return Task.FromResult(42); }), TaskRunOptions.Default);
		Assert.Equal(42, await tm.GetTaskResultAsync<int>(task.Id));
		Assert.Equal(TaskStatus.Completed, tm.GetTaskMetadata(task.Id).Status);
		// The progress event is awaited on its own with a five-second limit, because the test does
		// not count on it being raised before the result is available.
		Assert.Same(progress.Task, await Task.WhenAny(progress.Task, Task.Delay(5000)));
		Assert.Equal(50, progress.Task.Result);
	}

	[Fact]
	public async Task FailingTask_IsReportedAsFailed()
	{
		using var tm = new TaskManager();
		// The delegate throws before it returns any Task, yet the manager still marks the task
		// Failed and puts the original exception inside TaskFailedException.
		var task = tm.RunTask(new Job(TypeA, (_, _) => throw new InvalidOperationException("boom")), TaskRunOptions.Default);
		var ex = await Assert.ThrowsAsync<TaskFailedException>(() => tm.GetTaskResultAsync<int>(task.Id));
		Assert.IsType<InvalidOperationException>(ex.InnerException);
		Assert.Equal(TaskStatus.Failed, tm.GetTaskMetadata(task.Id).Status);

		tm.TaskStarted += (_, _) => throw new InvalidOperationException("handler");   // a failing start handler fails the task and frees the global slot
		var global = tm.RunTask(Value(1), new TaskRunOptions { IsGlobal = true });
		await Assert.ThrowsAsync<TaskFailedException>(() => tm.GetTaskResultAsync<int>(global.Id));
		Assert.False(tm.IsGlobalTaskRunning);
	}

	[Fact]
	public async Task CancelTask_AndCancelAllOfType_StopOnlyThoseTasks()
	{
		using var tm = new TaskManager();
		var one = tm.RunTask(Endless(), TaskRunOptions.Default);
		var a2 = tm.RunTask(Endless(), TaskRunOptions.Default);
		var b = tm.RunTask(Endless(TypeB), TaskRunOptions.Default);
		// Cancelling one TypeA task must leave the other TypeA task running, which is checked
		// before CancelAll(TypeA) is tried.
		tm.CancelTask(one.Id);
		await Assert.ThrowsAsync<OperationCanceledException>(() => tm.GetTaskResultAsync<int>(one.Id));
		Assert.Equal(TaskStatus.Running, tm.GetTaskMetadata(a2.Id).Status);
		tm.CancelAll(TypeA);
		await Assert.ThrowsAsync<OperationCanceledException>(() => tm.GetTaskResultAsync<int>(a2.Id));
		Assert.Equal(TaskStatus.Running, tm.GetTaskMetadata(b.Id).Status);
		// Cancels the last endless job so it does not outlive the test.
		tm.CancelTask(b.Id);
	}

	[Fact]
	public async Task CancelAll_LeavesManagerUsable()
	{
		using var tm = new TaskManager();
		var running = tm.RunTask(Endless(), TaskRunOptions.Default);
		// After CancelAll with no type given, a new task must still run to completion, so
		// cancelling everything does not leave the manager stopped.
		tm.CancelAll();
		await Assert.ThrowsAsync<OperationCanceledException>(() => tm.GetTaskResultAsync<int>(running.Id));
		var later = tm.RunTask(Value(7), TaskRunOptions.Default);
		Assert.Equal(7, await tm.GetTaskResultAsync<int>(later.Id));
	}

	[Fact]
	public async Task History_KeepsOnlyTheNewestFinishedTasks()
	{
		// The argument 1 keeps one finished task: once the second task finishes, the first one's
		// metadata is gone and GetAllTasks holds only the second.
		using var tm = new TaskManager(1);
		var first = tm.RunTask(Value(1), TaskRunOptions.Default);
		await tm.GetTaskResultAsync<int>(first.Id);
		var second = tm.RunTask(Value(2), TaskRunOptions.Default);
		await tm.GetTaskResultAsync<int>(second.Id);
		Assert.Null(tm.GetTaskMetadata(first.Id));
		Assert.Equal(second.Id, Assert.Single(tm.GetAllTasks()).TaskId);
	}

	[Fact]
	public async Task GlobalTask_RefusesASecondUntilCancelled()
	{
		using var tm = new TaskManager();
		var global = new TaskRunOptions { IsGlobal = true };
		// While this global task runs, a second global task is refused even with another type id,
		// and the exception names the running task.
		var first = tm.RunTask(Endless(), global);
		Assert.True(tm.IsGlobalTaskRunning);
		var ex = Assert.Throws<GlobalTaskConflictException>(() => tm.RunTask(Value(1, TypeB), global));
		Assert.Equal(first.Id, ex.ConflictingTaskId);
		// With RunOnlyIfTypeUnique, RunTask returns null instead of starting a second TypeA task.
		Assert.Null(tm.RunTask(Value(1), new TaskRunOptions { RunOnlyIfTypeUnique = true }));
		// CancelCurrentGlobalTask returns true when a global task was running, and the slot is
		// free straight away for the TypeB global task that follows.
		Assert.True(tm.CancelCurrentGlobalTask());
		var second = tm.RunTask(Value(2, TypeB), global);
		Assert.Equal(2, await tm.GetTaskResultAsync<int>(second.Id));
	}
}
