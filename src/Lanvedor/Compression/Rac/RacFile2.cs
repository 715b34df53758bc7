namespace Lanvedor.Compression.Rac;

/// <summary>
/// Provides the means to manage random access compression archives.
/// </summary>
internal static class RacFile2
{
    /// <summary>
    /// Open for write.
    /// </summary>
    internal static RacArchive2 OpenWrite(string archiveFileName)
    {
        // Write mode always passes a cache size of zero.
        return new RacArchive2(archiveFileName, true, 0);
    }

    /// <summary>
    /// Opens an archive for reading; cacheSize defaults to 0x3e8 (1000) and is passed straight to
    /// the archive.
    /// </summary>
    internal static RacArchive2 OpenRead(string archiveFileName, int cacheSize = 0x3e8)
    {
        return new RacArchive2(archiveFileName, false, cacheSize);
    }

}
