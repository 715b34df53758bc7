/*
 * Archives expose their entry collection; the generic form narrows the entries to a covariant
 * entry type.
 */
namespace Lanvedor.Compression;

public interface IArchive : IDisposable
{
    IArchiveEntryCollection<IArchiveEntry> Entries { get; }
}

public interface IArchive<out TEntry> : IDisposable
    where TEntry : IArchiveEntry
{
    IArchiveEntryCollection<TEntry> Entries { get; }
}
