/*
 * A read-only entry list that can also be searched by name; both name lookups return nullable
 * entries.
 */
using System.Collections.Generic;

namespace Lanvedor.Compression;

public interface IArchiveEntryCollection<out TEntry> : IReadOnlyList<TEntry>
    where TEntry : IArchiveEntry
{
    TEntry? this[string name] { get; }

    TEntry? Find(string name);
}
