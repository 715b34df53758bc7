using System.Text;

namespace DBase.New;

/// <summary>
/// Streams records into a DBF file with a layout controlled by an accompanying <see cref="DbfSchema"/>.
/// </summary>
public sealed class DbfWriter : IDisposable
{
    private readonly Stream _stream;
    private readonly DbfSchema _schema;
    private readonly bool _leaveOpen;
    private readonly byte[] _recordBuffer;
    /// <summary>
    /// The header goes out on the first Write so that an unused writer leaves the stream untouched
    /// until Close.
    /// </summary>
    private bool _headerWritten;
    /// <summary>
    /// Set by the first Close, after which Close does nothing: it leaves the stream at the end of
    /// the rewritten header, where a second end marker would overwrite record 0.
    /// </summary>
    private bool _closed;

    /// <summary>
    /// Gets the schema describing the file that will be written.
    /// </summary>
    public DbfSchema Schema => _schema;

    /// <summary>
    /// Gets the number of records that have been persisted so far.
    /// </summary>
    public uint RecordsWritten { get; private set; }
    
    /// <summary>
    /// Initializes a new DBF writer that produces a classic dBase file layout.
    /// </summary>
    /// <param name="stream">The destination stream.</param>
    /// <param name="schema">The schema describing the target table.</param>
    /// <param name="leaveOpen">If true, the provided stream is not disposed with the writer.</param>
    /// <remarks>
    /// The initial header is written lazily on the first call to <see cref="Write"/>.
    /// </remarks>
    public DbfWriter(Stream stream, DbfSchema schema, bool leaveOpen = false)
    {
        _stream = stream ?? throw new ArgumentNullException(nameof(stream));
        _schema = schema ?? throw new ArgumentNullException(nameof(schema));
        _leaveOpen = leaveOpen;
        if (!_stream.CanWrite) {
            throw new ArgumentException("Stream must be writable.", nameof(stream));
        }
        _recordBuffer = new byte[_schema.RecordSize];
    }

    /// <summary>
    /// Writes a single record to the underlying stream.
    /// </summary>
    /// <param name="values">The field values. The length must match the schema's field count.</param>
    public void Write(params string[] values)
    {
        if (values == null) {
            throw new ArgumentNullException(nameof(values));
        }

        if (values.Length != _schema.Fields.Count) {
            throw new ArgumentException($"The number of values provided ({values.Length}) does not match the number of fields in the schema ({_schema.Fields.Count}).", nameof(values));
        }
        // Writing the header must come after the argument checks, so a rejected record leaves no
        // header behind.
        if(!_headerWritten) {
            _schema.Write(_stream);
            _headerWritten = true;
        }
        // Pad the buffer with spaces, as required by the DBF standard.
        _recordBuffer.AsSpan().Fill((byte)' ');
        _recordBuffer[0] = 0x20; // 0x20 is the "Record is valid" flag.

        for (int i = 0; i < _schema.Fields.Count; i++) {
            var field = _schema.Fields[i];
            string value = values[i];
            if (!string.IsNullOrEmpty(value)) {
                // Convert the string value to bytes using the schema's encoding.
                byte[] valueBytes = _schema.Encoding.GetBytes(value);
                
                // Copy the value bytes into the buffer at the correct offset, truncating if necessary.
                int lengthToCopy = Math.Min(valueBytes.Length, field.Length);
                // 'I' and 'L' values are right-aligned as text bytes here, just as numbers are.
                if (field.Type == 'N' || field.Type == 'F' || field.Type == 'I' || field.Type == 'L') { // Align numeric fields to the right.
                    Buffer.BlockCopy(valueBytes, 0, _recordBuffer, field.Offset + field.Length - lengthToCopy, lengthToCopy);
                } else { // Align character fields to the left.
                    Buffer.BlockCopy(valueBytes, 0, _recordBuffer, field.Offset, lengthToCopy);
                }
            }
        }
        _stream.Write(_recordBuffer, 0, _schema.RecordSize);
        RecordsWritten++;
    }

    /// <summary>
    /// Completes the DBF file by writing the end-of-file marker and updating the header.
    /// Must be called after all records have been written.
    /// </summary>
    public void Close()
    {
        if (_closed) {
            return;
        }
        _closed = true;
        // Ensures an empty table still gets a valid header before the end marker.
        if (!_headerWritten) {
            // If no records were written, we still need to write the header.
            _schema.RecordCount = 0;
            _schema.Write(_stream);
        }
        // Write the mandatory EOF marker.
        _stream.WriteByte(0x1A);

        // Go back to the beginning of the file to update the record count in the header.
        if (_stream.CanSeek) {
            _stream.Seek(0, SeekOrigin.Begin);
            // A fresh schema is built because its RecordCount setter is internal; it also takes a
            // new LastUpdate and the default version byte.
            var updatedSchema = new DbfSchema(_schema.Fields, _schema.Encoding) { RecordCount = RecordsWritten };
            updatedSchema.Write(_stream);
        }

        _stream.Flush();
    }

    /// <summary>
    /// Releases all resources used by the <see cref="DbfWriter"/>.
    /// </summary>
    public void Dispose()
    {
        // Close does nothing once it has run, so Close and then Dispose leave the file as the
        // first Close left it.
        Close();
        if (!_leaveOpen) {
            _stream.Dispose();
        }
    }
}
