using System.IO.Compression;

namespace Lanvedor.Compression.Rac;

/// <summary>
/// Stand-in written for this project: the maker's own archive format can't be had, so the maker's
/// real .rac files won't open here.
/// A random access compression archive, kept as a zip container. Entries are listed sorted
/// ordinally by name; each Open() gives an independent, seekable copy of the entry's data, so
/// several entries can be read at once.
/// </summary>
internal sealed class RacArchive2 : IArchive, IArchive<RacArchive2.Entry>
{
    private readonly FileStream file;
    private readonly ZipArchive zip;
    private EntryCollection? entries;

    internal RacArchive2(string path, bool write, int cacheSize)
    {
        file = write ? new FileStream(path, FileMode.OpenOrCreate, FileAccess.ReadWrite) : File.OpenRead(path);
        try
        {
            zip = new ZipArchive(file, write ? ZipArchiveMode.Update : ZipArchiveMode.Read);
        }
        catch
        {
            file.Dispose();
            throw;
        }
    }

    public IArchiveEntryCollection<Entry> Entries
        => entries ??= new EntryCollection(zip.Entries.Select(e => new Entry(this, e)).OrderBy(e => e.Name, StringComparer.Ordinal).ToArray());

    IArchiveEntryCollection<IArchiveEntry> IArchive.Entries => Entries;

    /// <summary>
    /// Copies into this archive the entries of <paramref name="source"/> that pass <paramref name="predicate"/>;
    /// with <paramref name="keepExisting"/> an entry already here is not replaced.
    /// </summary>
    internal void Merge(RacArchive2 source, bool keepExisting, Func<string, bool>? predicate = null)
    {
        var names = zip.Entries.Select(e => e.FullName).ToHashSet(StringComparer.Ordinal);
        foreach (var e in source.Entries.Where(e => predicate?.Invoke(e.Name) ?? true))
        {
            if (names.Contains(e.Name))
            {
                if (keepExisting)
                    continue;
                zip.GetEntry(e.Name)!.Delete();
            }
            using var src = e.Open();
            using var dst = zip.CreateEntry(e.Name, CompressionLevel.Optimal).Open();
            src.CopyTo(dst);
        }
        entries = null;
    }

    /// <summary>
    /// The entries whose names pass <paramref name="predicate"/>, to be written out as an archive of their own.
    /// </summary>
    internal Subset GetSubset(Func<string, bool> predicate) => new(Entries.Where(e => predicate(e.Name)).ToArray());

    public void Dispose()
    {
        zip.Dispose();
        file.Dispose();
    }

    internal sealed class Subset : IDisposable
    {
        private readonly Entry[] selected;

        internal Subset(Entry[] selected) => this.selected = selected;

        internal void CopyTo(Stream target)
        {
            using var zip = new ZipArchive(target, ZipArchiveMode.Create, true);
            foreach (var e in selected)
            {
                using var src = e.Open();
                using var dst = zip.CreateEntry(e.Name, CompressionLevel.Optimal).Open();
                src.CopyTo(dst);
            }
        }

        public void Dispose()
        {
        }
    }

    internal sealed class Entry : IArchiveEntry
    {
        private readonly RacArchive2 owner;
        private readonly ZipArchiveEntry entry;

        internal Entry(RacArchive2 owner, ZipArchiveEntry entry)
        {
            this.owner = owner;
            this.entry = entry;
        }

        public IArchive Archive => owner;
        public long CompressedSize => entry.CompressedLength;
        public string Method => entry.CompressedLength == entry.Length ? "Store" : "Deflate";
        public string Name => entry.FullName;
        public DateTime Timestamp => entry.LastWriteTime.DateTime;
        public long UncompressedSize => entry.Length;

        public Stream Open()
        {
            // The zip reads through one shared file stream, so entries are copied out one at a time.
            lock (owner.zip)
            {
                var copy = new MemoryStream((int)entry.Length);
                using (var s = entry.Open())
                    s.CopyTo(copy);
                copy.Position = 0;
                return copy;
            }
        }
    }

    private sealed class EntryCollection : IArchiveEntryCollection<Entry>
    {
        private readonly Entry[] items;

        internal EntryCollection(Entry[] items) => this.items = items;

        public Entry? this[string name] => Find(name);
        public Entry this[int index] => items[index];
        public int Count => items.Length;

        public Entry? Find(string name)
        {
            int lo = 0, hi = items.Length - 1;
            while (lo <= hi)
            {
                int mid = (lo + hi) >> 1, c = StringComparer.Ordinal.Compare(items[mid].Name, name);
                if (c == 0)
                    return items[mid];
                if (c < 0)
                    lo = mid + 1;
                else
                    hi = mid - 1;
            }
            return null;
        }

        public IEnumerator<Entry> GetEnumerator() => ((IEnumerable<Entry>)items).GetEnumerator();
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => items.GetEnumerator();
    }
}
