namespace Lanvedor.Compression;

/// <summary>
/// Represents a read-only entry in an archive, such as ZIP file.
/// </summary>
public interface IArchiveEntry
{
    /// <summary>
    /// Gets the Archive object that contains this entry.
    /// </summary>
    IArchive Archive { get; }

    /// <summary>
    /// Gets the size of the compressed data contained in this entry.
    /// </summary>
    long CompressedSize { get; }

    /// <summary>
    /// Gets the name of the compression method used for this entry, e.g. "Store", "Deflate" etc.
    /// </summary>
    string Method { get; }

    /// <summary>
    /// Gets the name of the current entry, including its content-relative path inside archive.
    /// </summary>
    string Name { get; }

    /// <summary>
    /// Gets the last write time of the current entry inside archive.
    /// </summary>
    DateTime Timestamp { get; }

    /// <summary>
    /// Gets the uncompressed data size expected for this entry.
    /// </summary>
    long UncompressedSize { get; }

    /// <summary>
    /// Opens the entry for reading as a Stream.
    /// </summary>
    /// <returns>A <see cref="Stream"/> that represents the read interpretation of the <see cref="IArchiveEntry"/>.</returns>
    Stream Open();
}
