using System;
using Lanvedor.Reports;

namespace welveren;

/// <summary>
/// Row indexes may be relative to a view; GetAbsoluteRowIndex maps them to source rows.
/// </summary>
public interface IDataAdapter : IDisposable
{
    int RowCount { get; }

    /// <param name="seriesNo">Some tables are long. For example >700k rows. 
    /// This parameter is intended to save value as a long table and then load it as a wide (with custom pivot).
    /// Created by "Conversion" utility.
    /// </param>
    string? GetValue(int row, int column, int seriesNo);
    /// <summary>
    /// Both the array and its items may be null, so callers must check each one.
    /// </summary>
    string?[]? GetValues(int row, int column);
    RequestHost Host { get; }
    /// <summary>
    /// Converts a row index as used by the adapter into the position in the underlying table.
    /// </summary>
    int GetAbsoluteRowIndex(int rowIndex);
}
