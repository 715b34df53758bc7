/*
 * Presents a data file as rows and columns of strings; GetColumn returns a bool and fills key,
 * name and type through out parameters, and ReadRowCountChanged signals row count changes.
 */
using DataFileTools;

namespace DataView;

internal interface IFileAdapter : IDisposable
{
    int ColumnCount { get; }
    int RowCount { get; }
    bool GetColumn(int index, out string key, out string name, out DataType type);
    string GetValue(int row, int column);
    bool ScanComplete { get; }
    public event EventHandler? ReadRowCountChanged;
}
