/*
 * Tests RangeList<int>, which holds a set of integers as runs of consecutive values, plus two
 * caches. Dump lists every value, not the ranges, so a string like "1,2,3" shows the set after
 * merges and splits. The RangeList cases cover adding, removing, indexing across ranges,
 * intersecting, cloning and JSON.
 */
using System.Text.Json;
using DataContainers;
using Xunit;

namespace welveren.Tests.Libraries;

public class DataContainersTests
{
	static string Dump(RangeList<int> r) => string.Join(",", r);

	[Fact]
	public void RangeList_AddMergesOverlappingAndAdjacentRanges()
	{
		// The unsorted values become the runs 1..3, 7 and 9. Add(4, 5) extends the first run to
		// 1..5, Add(8) bridges 7 and 9, and the count is 5 + 3 = 8. Adding 0..10 then covers
		// everything, giving 11 values.
		var r = new RangeList<int>(new[] { 7, 1, 2, 3, 9 });
		r.Add(4, 5);    // touches 1..3
		r.Add(8);       // joins 7 and 9
		r.Add(3, 2);    // first > last adds nothing
		Assert.Equal("1,2,3,4,5,7,8,9", Dump(r));
		Assert.Equal(8, r.Count);
		r.Add(new RangeList<int>(0, 10));
		Assert.Equal(11, r.Count);
	}

	[Fact]
	public void RangeList_RemoveSplitsRanges()
	{
		var r = new RangeList<int>(0, 9);
		// Removing 3..4 from 0..9 leaves 0..2 and 5..9. Removing 0 and 9 then trims both ends, and
		// 20 lies outside the list and changes nothing.
		r.Remove(3, 4);
		r.Remove(new RangeList<int>(new[] { 0, 9, 20 }));
		Assert.Equal("1,2,5,6,7,8", Dump(r));
		r.Clear();
		Assert.Equal(0, r.Count);
	}

	[Fact]
	public void RangeList_IndexerIndexOfContainsWalkAllRanges()
	{
		var r = new RangeList<int>(10, 12);
		r.Add(20, 21);
		// The values run 10, 11, 12, 20, 21, so index 3 is 20 and 21 sits at index 4. Index 5 is
		// past the five values and throws.
		Assert.Equal(20, r[3]);
		Assert.Equal(4, r.IndexOf(21));
		Assert.Equal(-1, r.IndexOf(15));
		Assert.True(r.Contains(11));
		Assert.False(r.Contains(13));
		Assert.Throws<ArgumentOutOfRangeException>(() => r[5]);
	}

	[Fact]
	public void RangeList_IntersectAndCloneAreIndependent()
	{
		var r = new RangeList<int>(0, 5);
		r.Add(10, 15);
		// The ranges 0..5 and 10..15 meet 4..11 in 4, 5, 10 and 11. The clone keeps all 6 + 6 = 12
		// values after the original is cleared under its write lock.
		Assert.Equal(new[] { 4, 5, 10, 11 }, r.Intersect(new RangeList<int>(4, 11)));
		var c = r.Clone();
		using (r.WriteLock())
			r.Clear();
		Assert.Equal(12, c.Count);
	}

	[Fact]
	public void RangeList_JsonRoundTripsAsPairs()
	{
		var options = new JsonSerializerOptions();
		options.Converters.Add(new RangeListJsonConverterFactory());
		var r = new RangeList<int>(new[] { 1, 2, 3, 7 });
		var json = JsonSerializer.Serialize(r, options);
		// Each range is written as a [first,last] pair, so 7 alone becomes [7,7]. An inner array
		// with three numbers is rejected.
		Assert.Equal("[[1,3],[7,7]]", json);
		Assert.Equal("1,2,3,7", Dump(JsonSerializer.Deserialize<RangeList<int>>(json, options)));
		Assert.Throws<JsonException>(() => JsonSerializer.Deserialize<RangeList<int>>("[[1,2,3]]", options));
	}

	[Fact]
	public void Cache_DropsLeastRecentlyUsedBlock()
	{
		using var cache = new Cache(2, 4);
		cache.PutRef(1, new byte[4]);
		cache.PutRef(2, new byte[4]);
		// Reading block 1 before block 3 is put makes block 2 the least recently used entry, so
		// block 2 is the one dropped.
		Assert.True(cache.GetRef(1, out _));
		cache.PutRef(3, new byte[4]);
		Assert.False(cache.GetRef(2, out _));
		Assert.True(cache.GetRef(1, out _));
	}

	[Fact]
	public void ArgumentBasedCache_ComputesOncePerArgumentSet()
	{
		int calls = 0;
		// calls counts runs of the function: 2 twice and then 3 gives 2 runs. The four-argument
		// cache adds 2 more runs, because only the set (1, 2, 3, 5) differs from the cached one,
		// for a total of 4.
		var one = new ArgumentBasedCache<int, int>(a => { calls++; return a * 2; });
		Assert.Equal(4, one.GetValue(2));
		Assert.Equal(4, one.GetValue(2));
		Assert.Equal(6, one.GetValue(3));
		Assert.Equal(2, calls);
		var four = new ArgumentBasedCache<int, int, int, int, int>((a, b, c, d) => { calls++; return a + b + c + d; });
		four.GetValue(1, 2, 3, 4);
		four.GetValue(1, 2, 3, 4);
		four.GetValue(1, 2, 3, 5);
		Assert.Equal(4, calls);
	}
}
