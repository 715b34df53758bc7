using System.Collections;
using System.Globalization;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Threading;

namespace DataContainers;

/// <summary>
/// A sorted set of integer values kept as disjoint, non-adjacent inclusive ranges, for example
/// {0..4, 9..9}. Count is the number of values, not of ranges, and the indexer returns the n-th
/// value in ascending order. Ranges with first &gt; last are empty and add or remove nothing.
/// Changes lock the list itself, the same monitor that WriteLock and <c>lock (list)</c> take, so callers can
/// group several changes into one step; every member is atomic on an inner lock, so reads never wait for such a
/// group (a reader on another thread may be awaited while the group's events run).
/// </summary>
public class RangeList<T> : IReadOnlyList<T> where T : struct, IComparable<T>, IConvertible
{
	// Values are kept as long, so range arithmetic (last + 1, counts) needs no generic math.
	private readonly List<(long first, long last)> ranges = new();
	// Position of each range's first value among all values; rebuilt after a change.
	private long[]? offsets;
	private readonly object sync = new();

	private static readonly Func<long, T> fromLong = CreateFromLong();

	public RangeList() { }

	public RangeList(T first, T last) => Add(first, last);

	public RangeList(IEnumerable<T> values)
	{
		foreach (var value in values)
			Add(value);
	}

	/// <summary>The number of values in all ranges.</summary>
	public int Count
	{
		get
		{
			lock (sync)
			{
				var o = GetOffsets();
				return o.Length == 0 ? 0 : (int)(o[o.Length - 1] + ranges[ranges.Count - 1].last - ranges[ranges.Count - 1].first + 1);
			}
		}
	}

	/// <summary>The n-th value in ascending order; throws ArgumentOutOfRangeException outside 0..Count-1.</summary>
	public T this[int index]
	{
		get
		{
			lock (sync)
			{
				if (index < 0 || index >= Count)
					throw new ArgumentOutOfRangeException(nameof(index));
				var o = GetOffsets();
				int i = Array.BinarySearch(o, (long)index);
				if (i < 0)
					i = ~i - 1;
				return fromLong(ranges[i].first + index - o[i]);
			}
		}
	}

	public void Add(T value) => Add(value, value);

	/// <summary>Adds first..last, merging it with every range it overlaps or touches.</summary>
	public void Add(T first, T last) => AddCore(ToLong(first), ToLong(last));

	public void Add(RangeList<T> other)
	{
		foreach (var (first, last) in other.GetRanges())
			AddCore(first, last);
	}

	public void Remove(T first, T last) => RemoveCore(ToLong(first), ToLong(last));

	public void Remove(RangeList<T> other)
	{
		foreach (var (first, last) in other.GetRanges())
			RemoveCore(first, last);
	}

	public void Clear()
	{
		lock (this)
		lock (sync)
		{
			ranges.Clear();
			offsets = null;
		}
	}

	public bool Contains(T value) => IndexOf(value) >= 0;

	/// <summary>The position of value among all values, or -1 when it is not in the list.</summary>
	public int IndexOf(T value)
	{
		long v = ToLong(value);
		lock (sync)
		{
			int i = FindRange(v);
			if (i == ranges.Count || ranges[i].first > v)
				return -1;
			return (int)(GetOffsets()[i] + v - ranges[i].first);
		}
	}

	/// <summary>The values present in both lists, in ascending order.</summary>
	public IReadOnlyList<T> Intersect(RangeList<T> other)
	{
		var a = GetRanges();
		var b = other.GetRanges();
		var result = new List<T>();
		for (int i = 0, j = 0; i < a.Length && j < b.Length;)
		{
			long first = Math.Max(a[i].first, b[j].first);
			long last = Math.Min(a[i].last, b[j].last);
			for (long v = first; v <= last; v++)
				result.Add(fromLong(v));
			if (a[i].last < b[j].last)
				i++;
			else
				j++;
		}
		return result;
	}

	public RangeList<T> Clone()
	{
		var clone = new RangeList<T>();
		clone.ranges.AddRange(GetRanges());
		return clone;
	}

	/// <summary>
	/// Holds the list's monitor until the scope is disposed. The monitor is reentrant, so members
	/// and nested WriteLock calls work inside the scope on the same thread.
	/// </summary>
	public WriteScope WriteLock() => new WriteScope(this);

	public IEnumerator<T> GetEnumerator()
	{
		// Enumerates a snapshot, so the list may change while the caller walks it.
		foreach (var (first, last) in GetRanges())
			for (long v = first; v <= last; v++)
				yield return fromLong(v);
	}

	IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

	private void AddCore(long first, long last)
	{
		if (first > last)
			return;
		lock (this)
		lock (sync)
		{
			// Ranges from i to j-1 overlap or touch first..last and are merged into one.
			int i = FindRange(first - 1);
			int j = i;
			while (j < ranges.Count && ranges[j].first <= last + 1)
			{
				first = Math.Min(first, ranges[j].first);
				last = Math.Max(last, ranges[j].last);
				j++;
			}
			ranges.RemoveRange(i, j - i);
			ranges.Insert(i, (first, last));
			offsets = null;
		}
	}

	private void RemoveCore(long first, long last)
	{
		if (first > last)
			return;
		lock (this)
		lock (sync)
		{
			int i = FindRange(first);
			int j = i;
			var kept = new List<(long first, long last)>(2);
			while (j < ranges.Count && ranges[j].first <= last)
			{
				if (ranges[j].first < first)
					kept.Add((ranges[j].first, first - 1));
				if (ranges[j].last > last)
					kept.Add((last + 1, ranges[j].last));
				j++;
			}
			ranges.RemoveRange(i, j - i);
			ranges.InsertRange(i, kept);
			offsets = null;
		}
	}

	// Index of the first range whose last value is >= value (ranges.Count when none is).
	private int FindRange(long value)
	{
		int lo = 0, hi = ranges.Count;
		while (lo < hi)
		{
			int mid = (lo + hi) / 2;
			if (ranges[mid].last < value)
				lo = mid + 1;
			else
				hi = mid;
		}
		return lo;
	}

	private long[] GetOffsets()
	{
		if (offsets == null)
		{
			var o = new long[ranges.Count];
			long n = 0;
			for (int i = 0; i < o.Length; i++)
			{
				o[i] = n;
				n += ranges[i].last - ranges[i].first + 1;
			}
			offsets = o;
		}
		return offsets;
	}

	private (long first, long last)[] GetRanges()
	{
		lock (sync)
			return ranges.ToArray();
	}

	private static long ToLong(T value) => value.ToInt64(CultureInfo.InvariantCulture);

	private static Func<long, T> CreateFromLong()
	{
		if (typeof(T) == typeof(int))
			return (Func<long, T>)(object)new Func<long, int>(v => (int)v);
		if (typeof(T) == typeof(long))
			return (Func<long, T>)(object)new Func<long, long>(v => v);
		return v => (T)Convert.ChangeType(v, typeof(T), CultureInfo.InvariantCulture);
	}

	public sealed class WriteScope : IDisposable
	{
		private RangeList<T>? owner;

		internal WriteScope(RangeList<T> owner)
		{
			Monitor.Enter(owner);
			this.owner = owner;
		}

		public void Dispose()
		{
			if (owner != null)
			{
				Monitor.Exit(owner);
				owner = null;
			}
		}
	}

	/// <summary>
	/// JSON shape: an array of inclusive [first, last] pairs in ascending order, for example
	/// {0..4, 9} is written as [[0,4],[9,9]]. Reading merges overlapping or unsorted pairs.
	/// </summary>
	public class RangeListJsonConverter : JsonConverter<RangeList<T>>
	{
		public RangeListJsonConverter() { }

		public override RangeList<T> Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
		{
			if (reader.TokenType != JsonTokenType.StartArray)
				throw new JsonException("A RangeList is an array of [first, last] pairs.");
			var list = new RangeList<T>();
			while (reader.Read() && reader.TokenType != JsonTokenType.EndArray)
			{
				if (reader.TokenType != JsonTokenType.StartArray || !reader.Read())
					throw new JsonException("A RangeList is an array of [first, last] pairs.");
				long first = reader.GetInt64();
				reader.Read();
				long last = reader.GetInt64();
				if (!reader.Read() || reader.TokenType != JsonTokenType.EndArray)
					throw new JsonException("A RangeList pair holds exactly two numbers.");
				list.AddCore(first, last);
			}
			return list;
		}

		public override void Write(Utf8JsonWriter writer, RangeList<T> value, JsonSerializerOptions options)
		{
			writer.WriteStartArray();
			foreach (var (first, last) in value.GetRanges())
			{
				writer.WriteStartArray();
				writer.WriteNumberValue(first);
				writer.WriteNumberValue(last);
				writer.WriteEndArray();
			}
			writer.WriteEndArray();
		}
	}
}
