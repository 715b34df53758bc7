using System.Text;
namespace DBase.New;

/// <summary>
/// Defines the structure, metadata, and encoding of a DBF file.
/// </summary>
public sealed class DbfSchema
{
    private readonly IReadOnlyDictionary<string, int> _fieldMap;

    /// <summary>Gets the DBF version byte (e.g., 0x03 for dBase III, 0x83 for dBase III + memo).</summary>
    public byte Version { get; }

    /// <summary>Gets the date of the last modification.</summary>
    public DateTime LastUpdate { get; }

    /// <summary>
    /// Gets the total number of records in the file.
    /// This is updated internally whenever the file is written or closed.
    /// </summary>
    public uint RecordCount { get; internal set; }

    /// <summary>Gets the ordered list of field definitions.</summary>
    public IReadOnlyList<DbfField> Fields { get; }

    /// <summary>Gets the text encoding used for strings in this file.</summary>
    public Encoding Encoding { get; }

    /// <summary>Gets the byte size of the DBF header (including field descriptors and terminator).</summary>
    internal ushort HeaderSize { get; }

    /// <summary>Gets the byte size of a single data record (including the deletion flag).</summary>
    internal ushort RecordSize { get; }

    /// <summary>
    /// Initializes a new schema for creating a DBF file.
    /// </summary>
    /// <param name="fields">The collection of field definitions.</param>
    /// <param name="encoding">The encoding to use (e.g., Encoding.GetEncoding(1252)). Defaults to ASCII.</param>
    public DbfSchema(IEnumerable<DbfField> fields, Encoding? encoding = null)
    {
        var actualFields = fields?.ToList() ?? throw new ArgumentNullException(nameof(fields));
        Fields = actualFields;

        if (Fields.Count == 0) {
            throw new ArgumentException("Schema must contain at least one field.", nameof(fields));
        }

        Encoding = encoding ?? Encoding.ASCII;
        LastUpdate = DateTime.Now;

        // Default to dBase III (0x03)
        Version = 0x03;

        // Calculate layout geometry
        ushort currentOffset =
            1; // Starts after the 1-byte deletion flag (e.g., ' ' or '*') at the beginning of the record.

        // We need to rebuild the Fields list because DbfField.Offset is read-only
        var calculatedFields = new List<DbfField>(Fields.Count);
        // Lookup ignores case and keeps the first of any duplicate names, so a later field with
        // the same name is only reachable by index.
        var map = new Dictionary<string, int>(Fields.Count, StringComparer.OrdinalIgnoreCase);

        for (int i = 0; i < Fields.Count; i++) {
            var f = Fields[i];
            // Re-create the field with the calculated offset
            calculatedFields.Add(new DbfField(f.Name, f.Type, f.Length, f.Precision, currentOffset));

            if (!map.ContainsKey(f.Name)) {
                map.Add(f.Name, i);
            }

            // Offsets pile up after the flag byte. Example: lengths 10 and 5 give offsets 1 and
            // 11, with RecordSize 16.
            currentOffset += f.Length;
        }

        Fields = calculatedFields;
        _fieldMap = map;

        // RecordSize is a ushort, so field lengths adding past 65535 wrap silently.
        RecordSize = currentOffset;
        // Header = 32 (fixed) + (Fields * 32) + 1 (Terminator 0x0D)
        HeaderSize = (ushort)((Fields.Count + 1) * 32 + 1);
    }

    /// <summary>
    /// Internal constructor used when reading an existing file.
    /// </summary>
    private DbfSchema(
        byte version,
        DateTime lastUpdate,
        uint recordCount,
        ushort headerSize,
        ushort recordSize,
        List<DbfField> fields,
        Encoding? encoding)
    {
        Version = version;
        LastUpdate = lastUpdate;
        RecordCount = recordCount;
        HeaderSize = headerSize;
        RecordSize = recordSize;
        Fields = fields;
        Encoding = encoding ?? Encoding.ASCII;

        // Initialize Map from existing fields
        var map = new Dictionary<string, int>(Fields.Count, StringComparer.OrdinalIgnoreCase);
        for (int i = 0; i < Fields.Count; i++) {
            if (!map.ContainsKey(Fields[i].Name)) {
                map.Add(Fields[i].Name, i);
            }
        }

        _fieldMap = map;
    }

    /// <summary>
    /// Gets the index of a field by its name using O(1) lookup.
    /// </summary>
    /// <param name="fieldName">The case-insensitive name of the field.</param>
    /// <returns>The zero-based index of the field, or -1 if not found.</returns>
    public int GetFieldIndex(string fieldName)
    {
        if (!_fieldMap.TryGetValue(fieldName, out int index)) {
            return -1;
        }

        return index;
    }

    /// <summary>
    /// Reads the schema from the beginning of the stream.
    /// </summary>
    /// <param name="stream">The input stream.</param>
    /// <param name="encoding">The encoding to assume for strings (defaults to ASCII if null). 
    /// This overrides any code page information in the file.</param>
    public static DbfSchema Read(Stream stream, Encoding? encoding = null)
    {
        // 1. Read the 32-byte header
        byte[] header = new byte[32];
        if (stream.Read(header, 0, 32) < 32) {
            throw new EndOfStreamException("Could not read DBF header.");
        }

        byte version = header[0];
        // The year byte counts from 1900, so 124 means year 2024; a zero month or day reads as 1.
        DateTime lastUpdate = new DateTime(1900 + header[1], Math.Max((byte)1, header[2]), Math.Max((byte)1, header[3]));
        uint recordCount = BitConverter.ToUInt32(header, 4);
        ushort headerSize = BitConverter.ToUInt16(header, 8);
        ushort recordSize = BitConverter.ToUInt16(header, 10);

        // 2. Read Field Descriptors (32 bytes each)
        var fields = new List<DbfField>();
        // Offsets are rebuilt by summing lengths, ignoring the offset stored in each descriptor,
        // so fields are assumed packed back to back.
        ushort currentOffset = 1; // The first byte of a record is the "deletion flag" (usually a space); actual data starts at 1.
        byte[] descriptor = new byte[32];

        // The header section is 32 bytes. HeaderSize total includes 32 bytes + Fields + 1 byte terminator.
        // usually headerSize = 32 + (N * 32) + 1.
        // We loop while we haven't reached the terminator (0x0D) or the end of the header defined size.
        while (stream.Position < headerSize - 1) {
            if (stream.Read(descriptor, 0, 32) < 32) {
                throw new EndOfStreamException("Could not read full field descriptor.");
            }

            // 0x0D is the terminator byte for the field list
            if (descriptor[0] == 0x0D) {
                break;
            }

            // Field Name is 11 bytes, null-terminated
            // It is decoded with the given encoding, ASCII by default.
            string name = (encoding ?? Encoding.ASCII).GetString(descriptor, 0, 11).TrimEnd('\0');
            char type = (char)descriptor[11];
            byte length = descriptor[16];
            byte precision = descriptor[17];

            fields.Add(new DbfField(name, type, length, precision, currentOffset));
            currentOffset += length;
        }

        // Move stream to start of record data (in case there was padding)
        if (stream.Position < headerSize) {
            stream.Seek(headerSize, SeekOrigin.Begin);
        }

        // A zero count in the header is replaced by whatever full records fit after the header; a
        // trailing end marker is too short to count.
        if (recordCount == 0 && stream.CanSeek && recordSize > 0) {
            long fileLength = stream.Length;
            long dataSize = fileLength - headerSize;
            recordCount = (uint)(dataSize / recordSize);
        }

        return new DbfSchema(version, lastUpdate, recordCount, headerSize, recordSize, fields, encoding);
    }

    /// <summary>
    /// Writes the DBF header.
    /// Used internally by DbfWriter and DbfReadWriteTable.
    /// </summary>
    internal void Write(Stream stream)
    {
        byte[] header = new byte[HeaderSize];

        // --- Main Header (First 32 Bytes) ---
        header[0] = Version;
        header[1] = (byte)(LastUpdate.Year - 1900);
        header[2] = (byte)LastUpdate.Month;
        header[3] = (byte)LastUpdate.Day;
        BitConverter.GetBytes(RecordCount).CopyTo(header, 4);
        BitConverter.GetBytes(HeaderSize).CopyTo(header, 8);
        BitConverter.GetBytes(RecordSize).CopyTo(header, 10);

        // --- Field Descriptors (32 bytes each, starting at offset 32) ---
        ushort fieldOffset = 1; // IMPORTANT: Data offset starts at 1 (after flag byte)
        for (int i = 0; i < Fields.Count; i++) {
            var f = Fields[i];
            int p = 32 + (i * 32);

            byte[] nameBytes = Encoding.GetBytes(f.Name);
            // At most 10 name bytes are copied; the rest of the 11-byte slot stays zero and ends
            // the name.
            Array.Copy(nameBytes, 0, header, p, Math.Min(nameBytes.Length, 10));
            header[p + 11] = (byte)f.Type;
            BitConverter.GetBytes(fieldOffset).CopyTo(header, p + 12);
            header[p + 16] = f.Length;
            header[p + 17] = f.Precision;

            fieldOffset += f.Length;
        }

        // --- End of header ---
        header[32 + (Fields.Count * 32)] = 0x0D;
        stream.Write(header, 0, HeaderSize);
    }
}
