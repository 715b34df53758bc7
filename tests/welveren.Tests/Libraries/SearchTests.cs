/*
 * Tests the binary-search extension methods over a sorted int array that contains a run of
 * duplicates, and RandomAccessibleFile, which reads fixed-size records from a stream either
 * preloaded or on demand. TrickleStream returns at most 3 bytes per Read, so a reader that treats
 * a short read as the end of data returns wrong values. Records encodes ints with BitConverter,
 * and every decoder here uses BitConverter too, so byte order always matches.
 */
using System;
using System.IO;
using System.Linq;
using Search;
using Xunit;

namespace welveren.Tests.Libraries;

public class SearchTests
{
    /// <summary>
    /// The array is sorted, with three 2s at indices 1 to 3.
    /// </summary>
    static readonly int[] Keys = { 1, 2, 2, 2, 3, 5 };

    /// <summary>
    /// A hit returns its index: 3 is at 4, and 2 with findFirstOccurrence gives 1. A miss returns
    /// the complement of the insertion point, so 4 gives ~5, which is -6.
    /// </summary>
    [Theory]
    [InlineData(3, false, 4)]
    [InlineData(2, true, 1)]     // first of the equal run
    [InlineData(4, false, ~5)]   // miss: complement of the insertion point
    [InlineData(0, false, ~0)]
    [InlineData(9, false, ~6)]
    public void BinarySearchFindsOrGivesInsertionPoint(int key, bool first, int expected) =>
        Assert.Equal(expected, Keys.BinarySearch(key, findFirstOccurrence: first));

    [Fact]
    public void BinarySearchManyAndTryFindStayInsideTheRange()
    {
        Assert.Equal(new[] { 2, 2, 2 }, Keys.BinarySearchMany(2));
        // The range from 2 with count 3 covers indices 2 to 4, so only two of the three 2s fall
        // inside it.
        Assert.Equal(new[] { 2, 2 }, Keys.BinarySearchMany(2, from: 2, count: 3));
        Assert.Empty(Keys.BinarySearchMany(4));
        Assert.True(Keys.TryFind(5, out int v, (k, t) => k.CompareTo(t)) && v == 5);
        Assert.False(Keys.TryFind(4, out v, (k, t) => k.CompareTo(t)));
        // A range from 4 with count 5 runs past the six elements, and a negative start is out of
        // range. The two cases throw different exceptions.
        Assert.Throws<ArgumentException>(() => Keys.BinarySearch(1, from: 4, count: 5));
        Assert.Throws<ArgumentOutOfRangeException>(() => Keys.BinarySearch(1, from: -1, count: 1));
    }

    /// <summary>Hands out at most 3 bytes per Read, as pipes and network streams may.</summary>
    sealed class TrickleStream(byte[] data) : MemoryStream(data)
    {
        public override int Read(byte[] buffer, int offset, int count) => base.Read(buffer, offset, Math.Min(count, 3));
    }

    static byte[] Records(params int[] values) => values.SelectMany(BitConverter.GetBytes).ToArray();

    [Fact]
    public void PreloadReadsTheWholeStreamEvenOnShortReads()
    {
        // The stream hands out 3 bytes a Read; the rest of the 12 must not read back as zeros.
        using var file = new RandomAccessibleFile<int>(new TrickleStream(Records(7, 8, 9)), 4, b => BitConverter.ToInt32(b, 0));
        Assert.Equal(new[] { 7, 8, 9 }, file.ToArray());
    }

    [Fact]
    public void PrefixedFileSizesRecordsFromItsPrefix()
    {
        // Prefix: one int giving the record length (4); a trailing partial record is ignored.
        var bytes = Records(4, 10, 20, 30).Concat(new byte[] { 1, 2 }).ToArray();
        using var file = new RandomAccessibleFile<int, int>(new TrickleStream(bytes), 4, p => p,
            (b, p) => BitConverter.ToInt32(b, 0), b => BitConverter.ToInt32(b, 0));
        Assert.Equal(4, file.Prefix);
        Assert.Equal(new[] { 10, 20, 30 }, file.ToArray());
        // Searches the records by key, and 20 is at index 1.
        Assert.Equal(1, file.BinarySearch(20));
    }

    [Fact]
    public void StreamedFileReadsRecordsOnDemand()
    {
        // The threshold is static and shared by every instance of this generic type. The finally
        // block restores it so later tests keep preloading.
        var old = RandomAccessibleFile<int, int>.MaxAutoInMemoryFileFize;
        RandomAccessibleFile<int, int>.MaxAutoInMemoryFileFize = 0;   // no preload
        try
        {
            using var file = new RandomAccessibleFile<int, int>(new MemoryStream(Records(4, 10, 20, 30)), 4, p => p,
                (b, p) => BitConverter.ToInt32(b, 0), b => BitConverter.ToInt32(b, 0));
            Assert.Equal(30, file[2]);
            Assert.Equal(10, file[0]);
            // Index 3 is past the last record and reads beyond the stream's end.
            Assert.Throws<EndOfStreamException>(() => file[3]);
        }
        finally { RandomAccessibleFile<int, int>.MaxAutoInMemoryFileFize = old; }
    }
}
