namespace DBase.New;

/// <summary>
/// Provides thread-safe, random access to a DBF file. 
/// Implements the <see cref="IReadOnlyList{T}"/> interface to allow for efficient indexing.
/// Utilizes a single, shared buffer for memory efficiency.
/// </summary>
public sealed class DbfTable :
    IReadOnlyList<string[]>, IDisposable
{
    private readonly Stream _stream;
    private readonly DbfSchema _schema;
    private readonly bool _leaveOpen;
    private readonly byte[] _recordBuffer;

    /// <summary>
    /// Gets the schema associated with this table.
    /// </summary>
    public DbfSchema Schema => _schema;
    
    /// <summary>
    /// Gets the total number of records in the table.
    /// </summary>
    public int Count => (int)Schema.RecordCount;

    // A lock to ensure thread-safe I/O operations on the single buffer.
    private readonly object _syncLock = new object();

    /// <summary>
    /// Initializes a new random-access wrapper around a DBF file.
    /// </summary>
    /// <param name="stream">The underlying stream (must support seeking).</param>
    /// <param name="schema">The pre-loaded schema of the file.</param>
    /// <param name="leaveOpen">If true, the underlying stream is not closed by this class.</param>
    public DbfTable(Stream stream, DbfSchema schema, bool leaveOpen = false)
    {
        _stream = stream ?? throw new ArgumentNullException(nameof(stream));
        _schema = schema ?? throw new ArgumentNullException(nameof(schema));
        _leaveOpen = leaveOpen;
        // Only seeking is checked; a stream that cannot read fails at the first index access.
        if (!_stream.CanSeek) {
            throw new ArgumentException("The stream must support seeking to allow random access.", nameof(stream));
        }
        
        // Pre-allocate the single buffer for I/O based on the schema's record size.
        _recordBuffer = new byte[_schema.RecordSize];
    }

    /// <summary>
    /// Reads the record at a specific index.
    /// </summary>
    public string[] this[int index] {
        get {
            if (index < 0 || index >= Count) {
                throw new ArgumentOutOfRangeException(nameof(index));
            }
            
            // Lock to prevent another thread from using the buffer while we read.
            lock (_syncLock) {
                // 1. Calculate the stream position.
                long position = _schema.HeaderSize + ((long)index * _schema.RecordSize);
                _stream.Seek(position, SeekOrigin.Begin);
                
                // 2. Read the entire record into the shared buffer.
                if (_stream.Read(_recordBuffer, 0, _schema.RecordSize) < _schema.RecordSize) {
                    throw new EndOfStreamException("Failed to read the full record from the stream.");
                }
                
                // 3. Skip deleted records.
                if (_recordBuffer[0] == (byte)'*') {
                    // The shared empty array is returned for every deleted record, so callers must
                    // not rely on a distinct instance.
                    return Array.Empty<string>(); // Return empty array for deleted records.
                }

                // 4. Parse the buffer into strings.
                return ParseRecordBuffer();
            }
        }
    }
    
    /// <summary>
    /// Parses the data from the shared record buffer.
    /// </summary>
    private string[] ParseRecordBuffer()
    {
        var result = new string[_schema.Fields.Count];
        for (int i = 0; i < result.Length; i++) {
            var field = _schema.Fields[i];
            // Use the schema's encoding and offset to parse the correct segment from the buffer.
            result[i] = _schema.Encoding.GetString(_recordBuffer, field.Offset, field.Length).Trim();
        }

        return result;
    }
    
    /// <summary>
    /// Provides an enumerator that steps through the collection reading records one by one.
    /// </summary>
    public IEnumerator<string[]> GetEnumerator()
    {
        for (int i = 0; i < Count; i++) {
            // Goes through the indexer, so each record takes and releases the lock on its own; the
            // sequence is not a consistent snapshot.
            yield return this[i];
        }
    }

    System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => GetEnumerator();

    /// <inheritdoc/>
    public void Dispose()
    {
        // Nothing is ever written here, so disposal only closes the stream when it is owned.
        if (!_leaveOpen) {
            _stream.Dispose();
        }
    }
}
