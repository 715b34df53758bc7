using System.Text;
namespace DBase.New;

/// <summary>
/// Provides random access to a DBF file for reading and modifying rows.
/// Ideal for fixed-size fields and scenarios requiring in-place edits without changing record length.
/// </summary>
public sealed class DbfReadWriteTable:
    IReadOnlyList<string[]>, IDisposable
{
    /// <summary>
    /// Every seek position is HeaderSize plus index times RecordSize, so the schema must describe
    /// this stream's real layout; a wrong HeaderSize shifts every record.
    /// </summary>
    private readonly Stream _stream;
    private readonly DbfSchema _schema;
    private readonly bool _leaveOpen;
    private readonly byte[] _recordBuffer;
    /// <summary>
    /// Tracked apart from the schema so Append can grow the table; the schema's RecordCount only
    /// catches up in Close.
    /// </summary>
    private uint _recordCount;

    /// <summary>Gets the schema associated with this table.</summary>
    public DbfSchema Schema => _schema;

    /// <summary>Gets the total number of records in the table.</summary>
    public int Count => (int)_recordCount;

    // A lock to ensure thread-safe I/O operations on the single buffer.
    private readonly object _syncLock = new object();

    /// <summary>
    /// Initializes a new random-access wrapper around a DBF file.
    /// </summary>
    /// <param name="stream">The underlying read-write stream (must support seeking).</param>
    /// <param name="schema">The pre-loaded schema of the file.</param>
    /// <param name="leaveOpen">If true, the underlying stream is not closed by this class.</param>
    public DbfReadWriteTable(Stream stream, DbfSchema schema, bool leaveOpen = false)
    {
        
        _stream = stream ?? throw new ArgumentNullException(nameof(stream));
        _schema = schema ?? throw new ArgumentNullException(nameof(schema));
        _leaveOpen = leaveOpen;

        // Random access, in-place update and the header rewrite in Close all need seek, read and
        // write, so each capability is checked up front.
        if (!_stream.CanSeek) {
            throw new ArgumentException("Stream must support seeking.", nameof(stream));
        }

        if (!_stream.CanRead) {
            throw new ArgumentException("Stream must be readable.", nameof(stream));
        }

        if (!_stream.CanWrite) {
            throw new ArgumentException("Stream must be writable.", nameof(stream));
        }
       
        // Pre-allocate the single buffer for I/O.
        _recordBuffer = new byte[_schema.RecordSize];
		// Copied once here; later changes to the schema's RecordCount are not seen until Close
		// writes this value back.
		_recordCount = _schema.RecordCount;
    }

    /// <summary>
    /// Gets or sets a record by its zero-based index.
    /// </summary>
    public string[] this[int index] {
        get => Read(index);
        set => Update(index, value);
    }

    /// <summary>
    /// Reads a single record and returns it as strings.
    /// </summary>
    public string[] Read(int index)
    {
        // The bound is the in-memory count, so records added by Append can be read back before
        // Close.
        if (index < 0 || index >= _recordCount) {
            throw new ArgumentOutOfRangeException(nameof(index));
        }
    
        // Lock to prevent another thread from using the buffer while we read.
        lock (_syncLock) {
            // Example: HeaderSize 97 and RecordSize 21 put index 3 at 97 + 3 * 21 = 160.
            long position = _schema.HeaderSize + ((long)index * _schema.RecordSize);
            _stream.Seek(position, SeekOrigin.Begin);
    
            if (_stream.Read(_recordBuffer, 0, _schema.RecordSize) < _schema.RecordSize) {
                throw new EndOfStreamException("Failed to read the full record.");
            }
    
            // A record flagged deleted yields an empty array rather than field values, so callers
            // must check the length before indexing.
            if (_recordBuffer[0] == (byte)'*') {
                return Array.Empty<string>();
            }
    
            return ParseRecordBuffer();
        }
    }

    /// <summary>
    /// Updates the record at the specified index by writing the formatted record buffer 
    /// directly to the corresponding file position. This operation overwrites the existing 
    /// record data at that location.
    /// </summary>
    /// <param name="index">The zero-based index of the record to be updated. Must be within 
    /// the bounds of the record count.</param>
    /// <param name="values">The array of string values representing the new contents of the 
    /// record. The number of values must match the number of fields defined in the schema.</param>
    /// <exception cref="ArgumentOutOfRangeException">Thrown if <paramref name="index"/> is negative 
    /// or greater than or equal to the total record count.</exception>
    public void Update(int index, string[] values) {
        // Update never grows the table; an index equal to Count must go through Append.
        if (index < 0 || index >= _recordCount) {
            throw new ArgumentOutOfRangeException(nameof(index));
        }

        // Formatting and writing share one buffer, so both must stay inside the lock or another
        // thread could overwrite it between the two steps.
        lock (_syncLock) {
            // Format the new data into the shared buffer.
            FormatRecordBuffer(values);

            // Seek to the start of the record.
            long position = _schema.HeaderSize + ((long)index * _schema.RecordSize);
            _stream.Seek(position, SeekOrigin.Begin);

            // Write the buffer back to the file, overwriting the old data.
            _stream.Write(_recordBuffer, 0, _schema.RecordSize);
        }
    }

    /// <summary>
    /// Appends a new record at the end of the file.
    /// </summary>
    public void Append(string[] values)
    {
        // Count is raised only after the write, inside the same lock, so a reader never sees an
        // index whose bytes are not yet written.
        lock (_syncLock) {
            // 1. Format the new data into the shared buffer.
            FormatRecordBuffer(values);

            // 2. Seek to the end of the record data (overwriting a trailing EOF marker).
            _stream.Seek(_schema.HeaderSize + ((long)_recordCount * _schema.RecordSize), SeekOrigin.Begin);

            // 3. Write the buffer after the last record.
            _stream.Write(_recordBuffer, 0, _schema.RecordSize);

            // 4. Update the in-memory record count.
            _recordCount++;
        }
    }

    /// <summary>
    /// Throws on a length mismatch before touching the buffer; null or empty entries leave the
    /// field as spaces.
    /// </summary>
    private void FormatRecordBuffer(string[] values) {
        if (values.Length != _schema.Fields.Count) {
            throw new ArgumentException(
                $"The number of values ({values.Length}) does not match the number of fields ({_schema.Fields.Count}).");
        }

        // Pad the buffer with spaces, as required by the DBF standard.
        _recordBuffer.AsSpan().Fill((byte)' ');

        // 0x20 is the "Record is valid" flag.
        _recordBuffer[0] = 0x20;

        for (int i = 0; i < _schema.Fields.Count; i++) {
            var field = _schema.Fields[i];
            string value = values[i];
            if (!string.IsNullOrEmpty(value)) {
                // Convert the string value to bytes using the schema's encoding.
                byte[] valueBytes = _schema.Encoding.GetBytes(value);

                // Copy the value bytes into the buffer at the correct offset, truncating if necessary.
                int lengthToCopy = Math.Min(valueBytes.Length, field.Length);
                // Only 'N' and 'F' are right-aligned here, while DbfWriter also right-aligns 'I'
                // and 'L'; the same value can land differently in the two classes.
                if (field.Type == 'N' || field.Type == 'F') // Align numeric fields to the right.
                {
                    // Bytes are truncated from the tail, so an over-long number keeps its leading
                    // digits. Example: "12345" in a 3-byte field is written as "123".
                    Buffer.BlockCopy(valueBytes, 0, _recordBuffer, field.Offset + field.Length - lengthToCopy,
                        lengthToCopy);
                }
                else // Align character fields to the left.
                {
                    Buffer.BlockCopy(valueBytes, 0, _recordBuffer, field.Offset, lengthToCopy);
                }
            }
        }
    }

    /// <summary>
    /// Trimming drops padding on both sides, so leading or trailing spaces in stored text are not
    /// round-tripped.
    /// </summary>
    private string[] ParseRecordBuffer() {
        var result = new string[_schema.Fields.Count];
        for (int i = 0; i < result.Length; i++) {
            var field = _schema.Fields[i];
            result[i] = _schema.Encoding.GetString(_recordBuffer, field.Offset, field.Length).Trim();
        }

        return result;
    }

    /// <summary>
    /// Saves pending changes and updates the DBF header to the current record count/date.
    /// </summary>
    public void Close()
    {
        // Close runs again from Dispose, so it must stay repeatable; the marker check keeps a
        // second call from adding another 0x1A.
        lock (_syncLock) {
            // Ensure the EOF marker (0x1A) exists at the end of the file
            if (_stream.Length > 0) {
                _stream.Seek(-1, SeekOrigin.End);
            }
            // The marker is appended only when the last byte is not already 0x1A; after Append
            // overwrote the old marker, this restores it.
            if (_stream.Length == 0 || _stream.ReadByte() != 0x1A) {
                _stream.Seek(0, SeekOrigin.End);
                _stream.WriteByte(0x1A);
            }

            _stream.Seek(0, SeekOrigin.Begin);

            // The header is rewritten with the current date from the schema's LastUpdate and the
            // count kept here, making appended records visible to later readers.
            _schema.RecordCount = _recordCount;
            _schema.Write(_stream);
            _stream.Flush();
        }
    }

    /// <summary>
    /// Dispose always calls Close, so even a read-only session rewrites the header and may add the
    /// end marker.
    /// </summary>
    public void Dispose() {
        Close();
        if (!_leaveOpen) {
            _stream.Dispose();
        }
    }

    /// <summary>
    /// Deleted records are still yielded, as empty arrays, so the sequence length always equals
    /// Count.
    /// </summary>
    public IEnumerator<string[]> GetEnumerator() {
        for (int i = 0; i < Count; i++) {
            yield return Read(i);
        }
    }

    System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => GetEnumerator();
}
