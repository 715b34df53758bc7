using System.Diagnostics.CodeAnalysis;
using System;
using System.Linq;

namespace Search
{
    /// <summary>
    /// Search helpers over ordered lists, plus string comparers for comma-separated fields.
    /// </summary>
    public static class SearchUtil
    {
        /// <summary>
        /// Finds an item in the list, using the auxiliary indices to narrow
        /// the search range.
        /// </summary>
        /// <typeparam name="T">The item type.</typeparam>
        /// <typeparam name="K">The item's key type.</typeparam>
        /// <param name="list">The read-only list for mass index searches and single item
        /// retrivals.</param>
        /// <param name="key">Current custom index to base the search from.</param>
        /// <param name="keyLength">Key length in bytes.</param>
        /// <param name="recordLength">Record length in bytes.</param>
        /// <param name="auxIndices">Several auxiliary indices, supporting
        /// the main search in order to get lower index values for further
        /// item search. The length of the array must be an integer multiple
        /// of the number of items in <paramref name="list"/> divided by 2^16.
        /// The items are presumed to be ordered.</param>
        /// <param name="val">The found item.</param>
        /// <param name="pos">The position of the item.</param>
        /// <param name="keySelector">Selector from the list value
        /// type to the key type.</param>
        /// <param name="comparison">Comparer of the key type to itself.</param>
        /// <returns>Whether the value was found.</returns>
        public static bool TryFind<T, K>(this IReadOnlyList<T> list, K key, int keyLength,
            int recordLength, IReadOnlyList<K>[] auxIndices, [NotNullWhen(true)] out T val,
            out int pos, Func<T, K> keySelector, Comparison<K> comparison)
        {
            // Each stage searches one window of 2^16 bytes' worth of entries. For example, an
            // 8-byte key gives l0 = 8192 keys per window and a 32-byte record gives l1 = 2048
            // records.
            int l0 = (1 << 16) / keyLength, l1 = (1 << 16) / recordLength, pr = 0;
            // Each auxiliary index narrows the search: the position found at one level chooses
            // which window of the next level, and finally of the list, is searched.
            for (int i = 0, c = auxIndices.Length; i < c; i++)
            {
                // Within the window starting at pr * l0, an exact hit gives the window number for
                // the next stage directly.
                if ((pr = auxIndices[i].BinarySearch(key, comparison, false, pr * l0, l0)) < 0)
                {// search for a lower index
                    // On a miss, the entry just before the insertion point is the last key below
                    // the searched key, so that window could hold it. ~pr is an absolute index and
                    // is used as a window number. A result below 0 means the key sorts before
                    // every entry, so the search stops.
                    if ((pr = ~pr - 1) < 0)
                    {// not found even a lower index
                        val = default;
                        pos = -1;
                        return false;
                    }
                }
            }
            // The final search covers l1 records starting at record pr * l1. An out-of-range
            // window throws from BinarySearch.
            if ((pos = list.BinarySearch(key, keySelector, comparison, false, pr * l1, l1)) >= 0)
            {
                val = list[pos];
                return true;
            }
            else
            {
                val = default;
                return false;
            }
        }

        /// <summary>
        /// Tries to get an item from <paramref name="list"/>
        /// by performing a BS for the item.
        /// </summary>
        /// <typeparam name="T">The list value type.</typeparam>
        /// <param name="list">The list to look the item in.</param>
        /// <param name="val">The found item.</param>
        /// <param name="inspector">Comparison of the searched item to the one falling into the specified range in the 
        /// searched list.</param>
        /// <returns>Indicates whether an item was found.</returns>
        public static bool TryFind<T>(this IReadOnlyList<T> list, [NotNullWhen(true)] out T val,
            Func<T, int> inspector)
        {
            // With duplicate matches this returns whichever equal item the bisection reaches, not
            // necessarily the first.
            var pos = list.BinarySearch(inspector);
            if (pos < 0)
            {
                // val is default on failure; for reference T that is null, despite the NotNullWhen
                // annotation only covering the true case.
                val = default;
                return false;
            }
            val = list[pos];
            return true;
        }

        /// <summary>
        /// Tries to find a record in the file by performing a strong binary
        /// search within the provided range for an item that could potentially
        /// match the given sequencial <param name="key"/>.
        /// </summary>
        /// <param name="list">The list of values to search for.</param>
        /// <typeparam name="T">The value type.</typeparam>
        /// <typeparam name="K">The key type.</typeparam>
        /// <param name="key">The key to match a string version or
        /// part of to a key in the file, presumed to be sequential.</param>
        /// <param name="val">The value found.</param>
        /// <param name="comparer">Comparer of the key to the list values.</param>
        public static bool TryFind<T, K>(this IReadOnlyList<T> list,
            K key, out T val, Func<K, T, int> comparer) =>
            list.TryFind(out val, t => comparer(key, t));

        /// <summary>
        /// Creates a comparison method to compare 2 <see cref="String"/> arrays,
        /// containing the supplied values, which are converted to an ordered pair of
        /// an indexing integer and a converter from values of that <see cref="String"/>
        /// to a given field type. The fnction also
        /// uses a default comparer that is applied to values of the field type
        /// to compare the prefixes and return the first comparison equality met in any given order, 
        /// or zero if all fields are zero (total equality).
        /// </summary>
        /// <param name="types">List of type k values, that are known to the comparer.</param>
        /// <returns>A function that, given 2 parameters of type <see cref="String"/>[], returns an integer,
        /// negative if the first parameter is smaller, 0 if they are the same and positive if the second
        /// parametr is larger.</returns>
        public static Func<string[], string[], int> GetFieldsComparison(params Type[] types) =>
            GetFieldsComparison(Enumerable.Range(0, types.Length).Select(
                i => (i, types[i], true)).ToArray());
        /// <summary>
        /// Creates a comparison method to compare 2 <see cref="String"/> arrays,
        /// containing the supplied values, which are converted to an ordered pair of
        /// an indexing integer and a converter from values of that <see cref="String"/>
        /// to a given field type. The fnction also
        /// uses a default comparer that is applied to values of the field type
        /// to compare the prefixes and return the first comparison equality met in any given order, 
        /// or zero if all fields are zero (total equality).
        /// </summary>
        /// <param name="fieldIndices">List of type k values, that are known to the comparer.
        /// The <see cref="Int32"/> value is the offset/index of the field
        /// in the <see cref="String"/> array version of the data.</param>
        /// <returns>A function that, given 2 parameters of type <see cref="String"/>[], returns an integer,
        /// negative if the first parameter is smaller, 0 if they are the same and positive if the second
        /// parametr is larger.</returns>
        public static Func<string[], string[], int> GetFieldsComparison(params (int, Type)[] fieldIndices) =>
            GetFieldsComparison([.. fieldIndices.Select(fi => (fi.Item1, fi.Item2, true))]);

        /// <summary>
        /// Creates a comparison method to compare 2 <see cref="String"/> arrays,
        /// containing the supplied values, which are converted to an ordered pair of
        /// an indexing integer and a converter from values of that <see cref="String"/>
        /// to a given field type. The fnction also
        /// uses a default comparer that is applied to values of the field type
        /// to compare the prefixes and return the first comparison equality met in any given order, 
        /// or zero if all fields are zero (total equality).
        /// </summary>
        /// <param name="fieldIndices">List of type k values, that are known to the comparer.
        /// The <see cref="Int32"/> value is the offset/index of the field
        /// in the <see cref="String"/> array version of the data.
        /// The <see cref="Boolean"/> value is the comparison order mark - true for
        /// ascending order and false for descending.</param>
        /// <returns>A function that, given 2 parameters of type <see cref="String"/>[], returns an integer,
        /// negative if the first parameter is smaller, 0 if they are the same and positive if the second
        /// parametr is larger.</returns>
        public static Func<string[], string[], int> GetFieldsComparison(params (int, Type, bool)[] fieldIndices)
        {
            // The per-type comparers are looked up once, when the comparison is built; an
            // unsupported Type throws KeyNotFoundException here rather than on each compare.
            var fieldComparison = fieldIndices.Select(fi => (fi.Item1,
                stringComparers[fi.Item2], fi.Item3)).ToArray();
            // Fields are compared in the given order and the first nonzero result wins, so earlier
            // entries take priority.
            return (fields0, fields1) =>
            {
                foreach (var (i, f, o) in fieldComparison)
                {
                    // Multiplying by -1 flips descending fields; comparers here return small
                    // values, so negation does not overflow.
                    var cmp = f(fields0[i], fields1[i]) * (o ? 1 : -1);
                    if (cmp != 0)  return cmp;
                }
                return 0;
            };
        }

        /// <summary>
        /// Comparer of the first comma-separated values, parsed as <see cref="Int64"/>.
        /// </summary>
        public static readonly Func<string, string, int> CompareByFirstLong =
            CompareByFirst(long.Parse, (x, y) => Math.Sign(x - y));

        /// <summary>
        /// Comparer of the first comma-separated values, parsed as <see cref="UInt64"/>.
        /// </summary>
        public static readonly Func<string, string, int> CompareByFirstULong =
            CompareByFirst(ulong.Parse, (x, y) => Math.Sign(x - (decimal)y));

        /// <summary>
        /// Comparer of the first comma-separated values, parsed as <see cref="Int32"/>.
        /// </summary>
        public static readonly Func<string, string, int> CompareByFirstInt =
            CompareByFirst(int.Parse, (x, y) => x.CompareTo(y));

        /// <summary>
        /// Ordinal comparer of the first comma-separated values.
        /// </summary>
        public static readonly Func<string, string, int> CompareByFirstString =
            CompareByFirst(s => s, StringComparer.Ordinal.Compare);

        /// <summary>
        /// Converts a comma-separated first value into the <typeparamref name="T"/> type and
        /// compares it to another comma-separated first value.
        /// </summary>
        /// <typeparam name="T">The parsed value type.</typeparam>
        public static Func<string, string, int> CompareByFirst<T>(Func<string, T> parser,
            Func<T, T, int> cmp)
        {
            // Only the text before the first comma is parsed; a string without a comma is parsed
            // whole.
            T ParseFirst(string s)
            {
                var comma = s.IndexOf(',');
                return parser(comma < 0 ? s : s.Substring(0, comma));
            }
            // Null sorts before any non-null string, and two nulls are equal; an empty string is
            // still passed to the parser.
            return (a, b) => a is null
                ? b is null ? 0 : -1
                : b is null ? 1 : cmp(ParseFirst(a), ParseFirst(b));
        }

        /// <summary>
        /// Comparers of the string representations of values, by the value type.
        /// Null or empty strings are ordered first.
        /// </summary>
        private static readonly Dictionary<Type, Func<string, string, int>> stringComparers =
            new()
            {
                { typeof(bool), (a,b) => string.IsNullOrEmpty(a)
                    ? string.IsNullOrEmpty(b) ? 0 : -1
                    : string.IsNullOrEmpty(b) ? 1 : bool.Parse(a).CompareTo(bool.Parse(b)) },
                { typeof(byte), (a,b) => string.IsNullOrEmpty(a)
                    ? string.IsNullOrEmpty(b) ? 0 : -1
                    : string.IsNullOrEmpty(b) ? 1 : byte.Parse(a) - byte.Parse(b) },
                { typeof(sbyte), (a,b) => string.IsNullOrEmpty(a)
                    ? string.IsNullOrEmpty(b) ? 0 : -1
                    : string.IsNullOrEmpty(b) ? 1 : sbyte.Parse(a) - sbyte.Parse(b) },
                { typeof(char), (a,b) => string.IsNullOrEmpty(a)
                    ? string.IsNullOrEmpty(b) ? 0 : -1
                    : string.IsNullOrEmpty(b) ? 1 : char.Parse(a) - char.Parse(b) },
                { typeof(decimal), (a,b) => string.IsNullOrEmpty(a)
                    ? string.IsNullOrEmpty(b) ? 0 : -1
                    : string.IsNullOrEmpty(b) ? 1 : Math.Sign(decimal.Parse(a) - decimal.Parse(b)) },
                { typeof(double), (a,b) => string.IsNullOrEmpty(a)
                    ? string.IsNullOrEmpty(b) ? 0 : -1
                    : string.IsNullOrEmpty(b) ? 1 : Math.Sign(double.Parse(a) - double.Parse(b)) },
                { typeof(float), (a,b) => string.IsNullOrEmpty(a)
                    ? string.IsNullOrEmpty(b) ? 0 : -1
                    : string.IsNullOrEmpty(b) ? 1 : Math.Sign(float.Parse(a) - float.Parse(b)) },
                { typeof(int), (a,b) => string.IsNullOrEmpty(a)
                    ? string.IsNullOrEmpty(b) ? 0 : -1
                    : string.IsNullOrEmpty(b) ? 1 : int.Parse(a).CompareTo(int.Parse(b)) },
                { typeof(uint), (a,b) => string.IsNullOrEmpty(a)
                    ? string.IsNullOrEmpty(b) ? 0 : -1
                    : string.IsNullOrEmpty(b) ? 1 : Math.Sign(uint.Parse(a) - (long)uint.Parse(b)) },
                { typeof(long), (a,b) => string.IsNullOrEmpty(a)
                    ? string.IsNullOrEmpty(b) ? 0 : -1
                    : string.IsNullOrEmpty(b) ? 1 : Math.Sign(long.Parse(a) - long.Parse(b)) },
                { typeof(ulong), (a,b) => string.IsNullOrEmpty(a)
                    ? string.IsNullOrEmpty(b) ? 0 : -1
                    : string.IsNullOrEmpty(b) ? 1 : Math.Sign(ulong.Parse(a) - (decimal)ulong.Parse(b)) },
                { typeof(short), (a,b) => string.IsNullOrEmpty(a)
                    ? string.IsNullOrEmpty(b) ? 0 : -1
                    : string.IsNullOrEmpty(b) ? 1 : short.Parse(a) - short.Parse(b) },
                { typeof(ushort), (a,b) => string.IsNullOrEmpty(a)
                    ? string.IsNullOrEmpty(b) ? 0 : -1
                    : string.IsNullOrEmpty(b) ? 1 : ushort.Parse(a) - ushort.Parse(b) },
                { typeof(string), StringComparer.Ordinal.Compare },
            };
    }
}
