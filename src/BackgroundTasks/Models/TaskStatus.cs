/*
 * Four task states: still running, or completed, failed or cancelled.
 */
namespace BackgroundTasks.Models;

public enum TaskStatus
{
    Running,
    Completed,
    Failed,
    Cancelled
}
