using System;

namespace Statistics;

/// <summary>
/// Provides data for a progress event.
/// </summary>
public class ProgressEventArgs : EventArgs
{
    /// <summary>
    /// Gets the progress percentage.
    /// </summary>
    public int ProgressPercentage { get; }

    /// <summary>
    /// Gets the status message.
    /// </summary>
    public string StatusMessage { get; }

    /// <summary>
    /// Initializes a new instance of the <see cref="ProgressEventArgs"/> class.
    /// </summary>
    /// <param name="progressPercentage">The progress percentage.</param>
    /// <param name="statusMessage">The status message.</param>
    public ProgressEventArgs(int progressPercentage, string statusMessage)
    {
        // Stored as given; no range check against 0–100.
        ProgressPercentage = progressPercentage;
        StatusMessage = statusMessage;
    }
}
