/*
 * Holds the values from the source record's ToArray and its raw line, and reads them back by
 * position or by field name; a name is resolved to a position through the schema and then goes
 * through the same bounds-checked positional indexer.
 */
using System;
using System.Collections.Generic;

#nullable enable

namespace DataFileTools.New;

internal sealed class CopiedDataRecord : IDataFileRecord
{
    private readonly string[] _values;
    private readonly DataFileSchema _schema;

    public string Line { get; }

    public CopiedDataRecord(IDataFileRecord source, DataFileSchema schema)
    {
        _values = source.ToArray();
        Line = source.Line;
        _schema = schema;
    }

    public string this[int index]
    {
        get
        {
            // Casting to uint turns a negative index into a large value, so this single comparison
            // rejects both negatives and indexes at or past Count.
            if ((uint)index >= (uint)_values.Length)
            {
                throw new IndexOutOfRangeException();
            }

            return _values[index];
        }
    }

    public string this[string fieldName]
    {
        get
        {
            var idx = _schema.GetFieldIndex(fieldName);
            // -1 from the schema means the name is unknown, so it is reported as a missing key
            // rather than an out-of-range index.
            if (idx == -1)
            {
                throw new KeyNotFoundException($"The field '{fieldName}' was not found.");
            }

            return this[idx];
        }
    }

    /// <summary>
    /// Converts the current instance into an array of strings.
    /// </summary>
    /// <returns>An array of strings containing the elements of the current instance.</returns>
    public string[] ToArray() => (string[])_values.Clone();

    public int Count => _values.Length;
}
