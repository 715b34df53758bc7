namespace BackgroundTasks.Models;

/// <summary>
/// Represents a report on the progress of a background task.
/// </summary>
/// <param name="Percentage">The completion percentage (0.0 to 100.0).</param>
/// <param name="Message">An optional message describing the current operation.</param>
public record TaskProgressReport(double Percentage, string Message);
