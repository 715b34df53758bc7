namespace DBase.New;

/// <summary>
/// Represents a single field (column) definition within a DBF schema.
/// </summary>
public readonly struct DbfField
{
    /// <summary>Gets the name of the field (max 10 characters).</summary>
    public string Name { get; }
        
    /// <summary>Gets the data type identifier (e.g., 'C' for character, 'N' for numeric).</summary>
    public char Type { get; }
        
    /// <summary>Gets the maximum byte length of the field.</summary>
    public byte Length { get; }
        
    /// <summary>Gets the number of decimal places (for numeric types).</summary>
    public byte Precision { get; }
        
    /// <summary>Gets the byte offset of the field within the record (the flag byte is at offset 0).</summary>
    internal ushort Offset { get; }

    /// <summary>Initializes a new instance of the <see cref="DbfField"/> struct.</summary>
    public DbfField(string name, char type, byte length, byte precision = 0)
    {
        // These checks run only in the public constructor; the internal one trusts values decoded
        // from a file header.
        if (string.IsNullOrEmpty(name)) {
            throw new ArgumentException("Field name cannot be null or empty.", nameof(name));
        }

        // Ten characters is the limit because the header stores the name in an 11-byte slot that
        // ends with a zero byte.
        if (name.Length > 10) {
            throw new ArgumentException("Field name cannot exceed 10 characters.", nameof(name));
        }

        // Field lengths are one byte, so a single field spans 1 to 255 bytes.
        if (length == 0) {
            throw new ArgumentOutOfRangeException(nameof(length), "Field length must be greater than zero.");
        }

        Name = name;
        Type = type;
        Length = length;
        Precision = precision;
        // A zero offset is a placeholder; DbfSchema rebuilds each field with its real position.
        Offset = 0; // Offset will be calculated by the DbfSchema constructor.
    }

    // Internal constructor for use by the DbfSchema.Read() method.
    internal DbfField(string name, char type, byte length, byte precision, ushort offset)
    {
        Name = name;
        Type = type;
        Length = length;
        Precision = precision;
        Offset = offset;
    }
}
