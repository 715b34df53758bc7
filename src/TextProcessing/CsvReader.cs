using System.Runtime.CompilerServices;
using DataFileTools.New;
using Utils.Parsing;

namespace TextProcessing;


/// <summary>
/// Provides sequential read-only access to CSV files using Utils.Parsing.Csv.CsvSplit.
/// Implements <see cref="IDataFileReader"/> so the same CSV can be consumed
/// by upstream components.
/// </summary>
public sealed class CsvReader :
    IDataFileReader, IDisposable
{
	
    private readonly TextReader  _reader;
    private readonly bool        _leaveOpen;
    private readonly char        _separator;
    private readonly char        _quote;
    private readonly int         _numberOfColumns;
    /// <summary>
    /// One record instance is reused for every line; its contents change with each step of the
    /// enumeration.
    /// </summary>
    private readonly Record      _reusableRecord;

    public DataFileSchema Schema { get; }

    public CsvReader(TextReader reader,
              DataFileSchema schema,
              char separator,
              char quote,
              int numberOfColumns,
              bool leaveOpen = false)
    {
        _reader  = reader ?? throw new ArgumentNullException(nameof(reader));
        Schema   = schema ?? throw new ArgumentNullException(nameof(schema));
        _separator = separator;
        _quote     = quote;
        _numberOfColumns = numberOfColumns;
        _leaveOpen = leaveOpen;
        _reusableRecord = new Record(this);
    }
    
    /// <summary>
    /// Represents a single data record from a CSV file.
    /// </summary>
    public sealed class Record : IDataFileRecord
    {
        private readonly CsvReader _owner;
        internal Utils.Parsing.Csv.StringParts CurrentValues { get; set; }
        public String Line { get; internal set; } = String.Empty;
        internal Record(CsvReader owner) { _owner = owner; }
        public String this[Int32 index] => CurrentValues[index];
        /// <summary>
        /// An unknown field name gives index -1, which the underlying values then receive as an
        /// index.
        /// </summary>
        public String this[String fieldName] => this[_owner.Schema.GetFieldIndex(fieldName)];
        public String[] ToArray() => CurrentValues.ToArray();
        public Int32 Count => CurrentValues?.Count ?? 0;
    }

    
    /// <summary>
    /// Iterates over all physical lines (records) in the file and yields them as records.
    /// The header (first line) is skipped when the schema declares one.
    /// </summary>
    public IEnumerator<IDataFileRecord> GetEnumerator()
    {
        // The header is skipped by reading from the current position, so a second enumeration
        // continues where the first stopped instead of restarting.
        if (Schema.HasHeader) {
            _reader.ReadLine(); // Skip header
        }

        String? line;
        // Each physical line is one record; a quoted value that holds a line break is split across
        // two records.
        while ((line = _reader.ReadLine()) is not null) {
            var fields = Utils.Parsing.Csv.CsvSplit(line, _separator, _quote, _numberOfColumns, CsvThreadSafetyMode.None);
            if (fields == null) {
                continue; // Should not happen with a valid line, but good practice
            }

            _reusableRecord.CurrentValues = fields;
            _reusableRecord.Line = line;
            // The same object is yielded each time, so a caller that keeps it sees only the latest
            // line.
            yield return _reusableRecord;
        }
    }

    System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        => GetEnumerator();

    public void Dispose()
    {
        if (!_leaveOpen) {
            _reader.Dispose();
        }
    }
}
