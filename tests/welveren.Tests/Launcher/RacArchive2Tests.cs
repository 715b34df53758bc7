/*
 * Tests the RAC archive reader and writer on small zip files built with System.IO.Compression.
 * Make writes one text entry per name into a per-instance temp folder that Dispose deletes, and
 * Read returns an entry's text. The cases cover entry order and lookup, independent seekable entry
 * streams, merging one archive into another, and copying a filtered subset into a new archive.
 */
using System.IO.Compression;
using System.Text;
using Lanvedor.Compression.Rac;
using Xunit;

namespace welveren.Tests.Launcher;

public class RacArchive2Tests : IDisposable
{
    /// <summary>
    /// xUnit creates a new instance for each test, so each test gets its own random folder, which
    /// is removed with all its files afterwards.
    /// </summary>
    private readonly string dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName())).FullName;

    public void Dispose() => Directory.Delete(dir, true);

    private string Make(string name, params (string name, string text)[] entries)
    {
        var path = Path.Combine(dir, name);
        using var zip = ZipFile.Open(path, ZipArchiveMode.Create);
        foreach (var e in entries)
            using (var w = new StreamWriter(zip.CreateEntry(e.name).Open()))
                w.Write(e.text);
        return path;
    }

    private static string Read(RacArchive2 rac, string name)
    {
        // The indexer returns null for a missing name, so the ! assumes the entry exists.
        using var s = rac.Entries[name]!.Open();
        return new StreamReader(s).ReadToEnd();
    }

    [Fact]
    public void EntriesAreSortedOrdinallyAndOpenIndependentSeekableStreams()
    {
        // The entries are added out of order. "Z" sorts before "data_a" because ordinal comparison
        // places upper-case letters before lower-case ones.
        var path = Make("a.rac", ("data_b", "bbbb"), ("Z", "z"), ("data_a", "aaaa"));
        using var rac = RacFile2.OpenRead(path);
        Assert.Equal(new[] { "Z", "data_a", "data_b" }, rac.Entries.Select(e => e.Name));
        Assert.Null(rac.Entries["missing"]);
        using var a = rac.Entries["data_a"]!.Open();
        using var b = rac.Entries.Find("data_b")!.Open();
        // Seeking a to offset 2 must not move b. Each Open returns its own stream, so b still
        // reads its first byte, and the reported size is the four characters written.
        a.Seek(2, SeekOrigin.Begin);
        Assert.Equal((int)'a', a.ReadByte());
        Assert.Equal((int)'b', b.ReadByte());
        Assert.Equal(4, rac.Entries["data_a"]!.UncompressedSize);
    }

    [Theory]
    [InlineData(true, "new")]
    [InlineData(false, "old")]
    public void MergeAddsMissingEntriesAndKeepsOrReplacesExistingOnes(bool keepExisting, string expected)
    {
        // Both archives hold "shared" with different texts. Merging source into target yields the
        // union of names in sorted order. keepExisting true keeps the target's "new", and false
        // replaces it with the source's "old".
        var target = Make("t.rac", ("shared", "new"), ("only_new", "n"));
        var source = Make("s.rac", ("shared", "old"), ("only_old", "o"));
        using (var w = RacFile2.OpenWrite(target))
        using (var s = RacFile2.OpenRead(source))
            w.Merge(s, keepExisting);
        using var rac = RacFile2.OpenRead(target);
        Assert.Equal(new[] { "only_new", "only_old", "shared" }, rac.Entries.Select(e => e.Name));
        Assert.Equal(expected, Read(rac, "shared"));
    }

    [Fact]
    public void SubsetCopiesOnlyTheChosenEntriesIntoANewArchive()
    {
        var source = Make("s.rac", ("keep_1", "1"), ("drop_1", "x"), ("keep_2", "2"));
        var target = Path.Combine(dir, "t.rac");
        using (var s = RacFile2.OpenRead(source))
        using (var f = new FileStream(target, FileMode.Create))
        using (var subset = s.GetSubset(n => n.StartsWith("keep")))
            subset.CopyTo(f);
        using var rac = RacFile2.OpenRead(target);
        Assert.Equal(new[] { "keep_1", "keep_2" }, rac.Entries.Select(e => e.Name));
        Assert.Equal("2", Read(rac, "keep_2"));
    }
}
