/*
 * A grab-bag of static helpers and extension methods: hex and byte-order conversion, string
 * quoting and escaping, sequence tools such as run grouping, pairing, subsequence replacement and
 * bounded minimum selection, comparer builders, numeric aggregation, data-size formatting and
 * file-path enumeration. Most methods stand alone, but a few are linked: DeclareOrdered wraps a
 * sequence so the run-based GroupBy accepts it, the Sort overloads chain comparisons through
 * MultiCompare, the Replace and Mins overloads forward to their most general form, and IsOneOf
 * goes through the array IndexOf. The only shared state is read-only lookup tables and a fixed
 * epoch set when the type initializes, so no call leaves state behind for another. Many sequence
 * methods are lazy iterators, so their work and any exception they throw happen while the result
 * is enumerated, not when the method is called.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Linq;
using System.Text;

namespace MiscUtils {
    public static class Util {
        /// <summary>
        /// Lookup table indexed by a 4-bit value from 0 to 15; ToHex reads one entry per nibble and
        /// decodes the collected entries as ASCII.
        /// </summary>
        private static readonly byte[] symbols = new byte[16] { 48, 49, 50, 51, 52, 53, 54, 55, 56, 57, 97, 98, 99, 100, 101, 102 };

        /// <summary>
        /// The Unix epoch in UTC, which UnixTime subtracts from its argument.
        /// </summary>
        private static readonly DateTime UNIX_ORIGIN = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

        /// <summary>
        /// Minimal IGrouping that the run-based GroupBy yields; it keeps the list it is given by
        /// reference and enumerates that list directly.
        /// </summary>
        private sealed class Grouping<TKey, TValue> : IGrouping<TKey, TValue> {
            private readonly IEnumerable<TValue> values;

            public TKey Key { get; }

            public Grouping(TKey key, IEnumerable<TValue> values) {
                Key = key;
                this.values = values ?? throw new ArgumentNullException("values");
            }

            public IEnumerator<TValue> GetEnumerator() {
                return values.GetEnumerator();
            }

            IEnumerator IEnumerable.GetEnumerator() {
                return GetEnumerator();
            }
        }

        /// <summary>
        /// Presents a sequence as IOrderedEnumerable without sorting it, so a caller can declare
        /// that an existing order already holds. ThenBy and ThenByDescending call
        /// CreateOrderedEnumerable, so on this wrapper they throw NotSupportedException.
        /// </summary>
        private sealed class DeclaredOrderedEnumerable<T> : IOrderedEnumerable<T> {
            private readonly IEnumerable<T> values;

            public DeclaredOrderedEnumerable(IEnumerable<T> values) {
                this.values = values ?? throw new ArgumentNullException("values");
            }

            public IOrderedEnumerable<T> CreateOrderedEnumerable<TKey>(Func<T, TKey> keySelector, IComparer<TKey> comparer, bool descending) {
                throw new NotSupportedException();
            }

            public IEnumerator<T> GetEnumerator() {
                return values.GetEnumerator();
            }

            IEnumerator IEnumerable.GetEnumerator() {
                return GetEnumerator();
            }
        }

        /// <summary>
        /// Indexed by how many times FormatDataSize divided by 1000; index 0 is plain bytes.
        /// </summary>
        private static readonly string[] decimalUnitNames = new string[9] { "bytes", "KB", "MB", "GB", "TB", "PB", "EB", "ZB", "YB" };

        /// <summary>
        /// Same layout as decimalUnitNames, but for powers of 1024.
        /// </summary>
        private static readonly string[] binaryUnitNames = new string[9] { "bytes", "KiB", "MiB", "GiB", "TiB", "PiB", "EiB", "ZiB", "YiB" };

        /// <summary>
        /// Each byte becomes two characters, high nibble first, so the output is twice the input
        /// length; an empty array gives an empty string.
        /// </summary>
        public static string ToHex(this byte[] array) {
            byte[] hexDigits = new byte[array.Length * 2];
            int i = 0;
            int length = array.Length;
            while (i < length) {
                byte b = array[i];
                hexDigits[i * 2] = symbols[(uint)(b >> 4)];
                hexDigits[i * 2 + 1] = symbols[b & 0xF];
                i++;
            }
            return Encoding.ASCII.GetString(hexDigits);
        }

        /// <summary>
        /// Reverses the whole array in place and returns the same instance.
        /// </summary>
        public static T[] ReverseOrder<T>(this T[] array) {
            return ReverseOrder(array, 0, array.Length);
        }

        /// <summary>
        /// Swaps count/2 mirrored pairs inside [offset, offset+count), so the middle element of an
        /// odd range stays put; for example, {1,2,3,4,5} with offset 1 and count 3 becomes
        /// {1,4,3,2,5}. The array itself is modified and also returned for chaining.
        /// </summary>
        public static T[] ReverseOrder<T>(this T[] array, int offset, int count) {
            int i = 0;
            for (int num = count / 2; i < num; i++) {
                T val = array[offset + i];
                array[offset + i] = array[offset + count - 1 - i];
                array[offset + count - 1 - i] = val;
            }
            return array;
        }

        /// <summary>
        /// Takes only the low 24 bits as red, green and blue bytes and writes them in uppercase;
        /// for example, 0x12AB34 becomes "#12AB34", and any bits above bit 23 are ignored.
        /// </summary>
        internal static string FormatWebColor(int color) {
            return $"#{(color >> 16) & 0xFF:X2}{(color >> 8) & 0xFF:X2}{color & 0xFF:X2}";
        }

        /// <summary>
        /// Wraps the sequence without sorting it, so the caller must make sure the order already
        /// holds before passing the result to GroupBy below.
        /// </summary>
        public static IOrderedEnumerable<T> DeclareOrdered<T>(this IEnumerable<T> en) {
            return new DeclaredOrderedEnumerable<T>(en);
        }

        /// <summary>
        /// Unlike LINQ grouping, this groups only consecutive runs of equal keys, which is why it
        /// takes an IOrderedEnumerable. For example, keys A,A,B,A give three groups (A with 2
        /// items, B with 1, A with 1). It reads the source once and yields each run as soon as the
        /// next key differs.
        /// </summary>
        public static IEnumerable<IGrouping<TKey, TValue>> GroupBy<T, TKey, TValue>(this IOrderedEnumerable<T> en, Func<T, TKey> keySelector, Func<T, TValue> valueSelector) where TKey : IEquatable<TKey> {
            TKey val = default(TKey);
            bool first = true;
            List<TValue> currgroup = null;
            using IEnumerator<T> enumerator = en.GetEnumerator();
            while (enumerator.MoveNext()) {
                T current = enumerator.Current;
                if (first) {
                    first = false;
                    val = keySelector(current);
                    currgroup = new List<TValue> {
                        valueSelector(current)
                    };
                } else {
                    // x keeps the previous key while val moves on to the current one, so a
                    // finished run is yielded under its own key and val always ends up holding the
                    // key of the last run.
                    TKey x = val;
                    TKey y = (val = keySelector(current));
                    if (x.Equals(y)) {
                        currgroup.Add(valueSelector(current));
                    } else {
                        yield return new Grouping<TKey, TValue>(x, currgroup);
                        currgroup = new List<TValue> {
                            valueSelector(current)
                        };
                    }
                }
            }
            // The last run has no key change after it, so it is yielded here after the loop; an
            // empty source leaves currgroup null and yields nothing.
            if (currgroup != null && currgroup.Count > 0 && val != null) {
                yield return new Grouping<TKey, TValue>(val, currgroup);
            }
        }

        /// <summary>
        /// Consumes the sequence two items at a time, so [1,2,3,4] gives (1,2),(3,4). With an odd
        /// count, every complete pair is yielded first and the exception comes only when the
        /// enumeration reaches the end.
        /// </summary>
        public static IEnumerable<(T first, T second)> AsPairs<T>(this IEnumerable<T> en) {
            bool has_first = false;
            T first = default(T);
            foreach (T item in en) {
                if (!has_first) {
                    first = item;
                    has_first = true;
                    continue;
                }
                has_first = false;
                yield return (first, item);
            }
            if (has_first) {
                throw new Exception("Wrong number of arguments.");
            }
        }

        /// <summary>
        /// Returns the params array itself typed as IList, so the list has a fixed size and Add or
        /// Remove throw NotSupportedException.
        /// </summary>
        public static IList<T> AsList<T>(params T[] args) {
            return args;
        }

        public static T[] AsArray<T>(params T[] args) {
            return args;
        }

        public static void ForEach<T>(this IEnumerable<T> e, Action<T> a) {
            foreach (T item in e) {
                a(item);
            }
        }

        /// <summary>
        /// Resolves to the array IndexOf overload, so membership uses Array.IndexOf with default
        /// equality.
        /// </summary>
        public static bool IsOneOf<T>(this T t, params T[] values) {
            return values.IndexOf(t) >= 0;
        }

        /// <summary>
        /// Returns the zero-based position of the first item that satisfies predicate, or -1 if
        /// none does; it stops enumerating at the first match.
        /// </summary>
        public static int IndexOf<T>(this IEnumerable<T> items, Func<T, bool> predicate) {
            if (items == null) {
                throw new ArgumentNullException("items");
            }
            if (predicate == null) {
                throw new ArgumentNullException("predicate");
            }
            int index = 0;
            foreach (T item in items) {
                if (predicate(item)) {
                    return index;
                }
                index++;
            }
            return -1;
        }

        /// <summary>
        /// Lazily enumerates items twice, once through Take and once through Skip. A pos beyond the
        /// end appends value, and a negative pos puts it first because Take then yields nothing and
        /// Skip yields everything.
        /// </summary>
        public static IEnumerable<T> Insert<T>(this IEnumerable<T> items, int pos, T value) {
            return items.Take(pos).Append(value).Concat(items.Skip(pos));
        }

        /// <summary>
        /// Same splice as the single-value Insert, but values is inserted as a whole sequence at
        /// pos.
        /// </summary>
        public static IEnumerable<T> Insert<T>(this IEnumerable<T> items, int pos, IEnumerable<T> values) {
            return items.Take(pos).Concat(values).Concat(items.Skip(pos));
        }

        /// <summary>
        /// Compares using IEquatable Equals on each item and returns the first matching index, or
        /// -1 if none matches.
        /// </summary>
        public static int IndexOf<T>(this IEnumerable<T> items, T value) where T : IEquatable<T> {
            if (items == null) {
                throw new ArgumentNullException("items");
            }
            int index = 0;
            foreach (T item in items) {
                if (item.Equals(value)) {
                    return index;
                }
                index++;
            }
            return -1;
        }

        /// <summary>
        /// For arrays this overload is more specific than the IEnumerable ones; it delegates to
        /// Array.IndexOf, which uses default equality.
        /// </summary>
        public static int IndexOf<T>(this T[] items, T value) {
            if (items == null) {
                throw new ArgumentNullException("items");
            }
            return Array.IndexOf(items, value);
        }

        /// <summary>
        /// Reads a fixed-point value stored as millionths in an Int32; for example, a stored
        /// 1500000 reads back as 1.5.
        /// </summary>
        public static double ReadPackedDouble(this BinaryReader r) {
            return (double)r.ReadInt32() / 1000000.0;
        }

        /// <summary>
        /// Scales by one million and truncates toward zero, so precision stops at 1e-6 and only
        /// magnitudes up to about 2147.48 fit in the int.
        /// </summary>
        public static void WritePackedDouble(this BinaryWriter w, double d) {
            w.Write((int)(d * 1000000.0));
        }

        [return: NotNullIfNotNull("s")]
        public static string Quote(this string s, char ch = ',', char q = '"') {
            bool hasQuote = false;
            // The assignment to hasQuote happens inside the condition, so later code knows whether
            // doubling is needed without scanning s again.
            if (s == null || (!(hasQuote = s.Contains(q)) && !s.Contains(ch)) || (s.Length >= 2 && s[0] == q && s[s.Length - 1] == q)) {
                return s;
            }
            return $"{q}{(hasQuote ? s.Replace(new string(q, 1), new string(q, 2)) : s)}{q}";
        }

        /// <summary>
        /// Wraps s in q unless it is already wrapped; inner quote characters are not doubled.
        /// </summary>
        public static string ForceQuote(this string s, char q = '"') {
            if (s == null || (s.Length >= 2 && s[0] == q && s[s.Length - 1] == q)) {
                return s;
            }
            return $"{q}{s}{q}";
        }

        [return: NotNullIfNotNull("s")]
        public static string Unquote(this string s, char q = '"') {
            if (s != null && s.Length >= 2 && s[0] == q && s[s.Length - 1] == q) {
                return s.Substring(1, s.Length - 2);
            }
            return s;
        }

        /// <summary>
        /// Backslash is replaced first so the backslashes added by the later replacements are not
        /// doubled again; for example, a"b becomes a\"b. A null s returns null.
        /// </summary>
        public static string Escape(this string s) {
            return s?.Replace("\\", "\\\\").Replace("\n", "\\n")
                .Replace("\r", "\\r")
                .Replace("\"", "\\\"");
        }

        public static string EscapeXml(this string s) {
            // & must be replaced first so that the &lt; and &gt; added later are not escaped
            // again. Quotes are not escaped, so the result is for element text, not attribute
            // values.
            return s?.Replace("&", "&amp;")
                .Replace("<", "&lt;")
                .Replace(">", "&gt;");
        }

        /// <summary>
        /// An index out of range returns default(T) instead of throwing; a null list still throws.
        /// </summary>
        public static T At<T>(this IReadOnlyList<T> list, int index) {
            if (index >= 0 && index < list.Count) {
                return list[index];
            }
            return default(T);
        }

        public static TResult Transform<T, TResult>(this T t, Func<T, TResult> func) {
            return func(t);
        }

        /// <summary>
        /// Runs action only when predicate holds and always returns t, so calls can be chained
        /// fluently.
        /// </summary>
        public static T Callback<T>(this T t, Func<T, bool> predicate, Action<T> action) {
            if (predicate(t)) {
                action(t);
            }
            return t;
        }

        public static T Callback<T>(this T t, Action<T> action) {
            action(t);
            return t;
        }

        /// <summary>
        /// Returns 0 only when the absolute difference is at most double.Epsilon, the smallest
        /// positive double, so in practice only equal inputs compare as 0. A NaN operand also gives
        /// 0, because the comparison with Epsilon is false.
        /// </summary>
        public static int Compare(double a, double b) {
            double num = a - b;
            if (Math.Abs(num) > double.Epsilon) {
                return Math.Sign(num);
            }
            return 0;
        }

        public static int Compare(float a, float b) {
            float num = a - b;
            if (Math.Abs(num) > float.Epsilon) {
                return Math.Sign(num);
            }
            return 0;
        }

        /// <summary>
        /// DateTime subtraction ignores Kind, so dt must already be in UTC to get true Unix
        /// seconds; fractional seconds are truncated toward zero.
        /// </summary>
        public static long UnixTime(this DateTime dt) {
            return (long)(dt - UNIX_ORIGIN).TotalSeconds;
        }

        /// <summary>
        /// Makes a shallow copy, so reference-type elements are shared with the source; a null
        /// array returns null.
        /// </summary>
        public static T[] CloneArray<T>(this T[] array) {
            if (array == null) {
                return null;
            }
            T[] copy = new T[array.Length];
            Array.Copy(array, 0, copy, 0, array.Length);
            return copy;
        }
        
        /// <summary>
        /// Puts a backslash before double quotes, single quotes and backslashes only; every other
        /// character, control characters included, is copied unchanged. Null and empty strings are
        /// returned as they are.
        /// </summary>
        public static string JsonEncode(this string s) {
            if (string.IsNullOrEmpty(s)) {
                return s;
            }
            StringBuilder stringBuilder = new StringBuilder();
            for (int i = 0; i < s.Length; i++) {
                char c = s[i];
                switch (c) {
                case '"':
                case '\'':
                case '\\':
                    stringBuilder.Append('\\').Append(c);
                    break;
                default:
                    stringBuilder.Append(c);
                    break;
                }
            }
            return stringBuilder.ToString();
        }

        /// <summary>
        /// Lazily yields lines until ReadLine returns null; the reader is not disposed here and
        /// must stay open for the whole enumeration.
        /// </summary>
        public static IEnumerable<string> ReadLines(this TextReader r) {
            string line;
            while ((line = r.ReadLine()) != null) {
                yield return line;
            }
        }

        /// <summary>
        /// Adapts delegates to IEqualityComparer. For hash-based collections, hashcalc must give
        /// equal hashes to any two values that comparison calls equal.
        /// </summary>
        internal sealed class GenericEqualityComparer<T> : IEqualityComparer<T> {
            private readonly Func<T, T, bool> comparison;

            private readonly Func<T, int> hashcalc;
        
            public GenericEqualityComparer(Func<T, T, bool> comparison, Func<T, int> hashcalc = null) {
                this.comparison = comparison;
                // Without a hashcalc, the object's own GetHashCode is used.
                this.hashcalc = hashcalc ?? ((T obj) => obj.GetHashCode());
            }

            public bool Equals(T x, T y) {
                return comparison(x, y);
            }

            public int GetHashCode(T obj) {
                return hashcalc(obj);
            }
        }

        public static IEqualityComparer<T> CreateEqualityComparer<T>(Func<T, T, bool> comparison, Func<T, int> hashcalc = null) {
            return new GenericEqualityComparer<T>(comparison, hashcalc);
        }

        public static IEqualityComparer<T> CreateEqualityComparer<T>() where T : IEquatable<T> {
            // Two nulls are equal and a null never equals a non-null; otherwise the IEquatable
            // Equals decides.
            return new GenericEqualityComparer<T>((T x, T y) => (!((object)x == null)) ? ((object)y != null && x.Equals(y)) : ((object)y == null));
        }

        public static IEqualityComparer<T> CreateEqualityComparerForComparables<T>() where T : IComparable<T> {
            // Treats CompareTo == 0 as equality, but the hash still comes from GetHashCode, so
            // types whose ordering ignores some fields can break hash lookups.
            return new GenericEqualityComparer<T>((T x, T y) => (!((object)x == null)) ? ((object)y != null && x.CompareTo(y) == 0) : ((object)y == null));
        }

        /// <summary>
        /// Sorts in place by comparison, then by each extra comparison in turn to break ties, and
        /// returns the same list.
        /// </summary>
        public static List<T> Sort<T>(this List<T> list, Comparison<T> comparison, params Comparison<T>[] extraComparisons) {
            list.Sort(MultiCompare(comparison, extraComparisons));
            return list;
        }

        public static T[] Sort<T>(this T[] array, Comparison<T> comparison, params Comparison<T>[] extraComparisons) {
            Array.Sort(array, MultiCompare(comparison, extraComparisons));
            return array;
        }

        /// <summary>
        /// Builds a lexicographic comparer: the first nonzero result decides, so a comparison by
        /// last name followed by one by first name orders equal last names by first name.
        /// </summary>
        public static Comparison<T> MultiCompare<T>(Comparison<T> comparison, params Comparison<T>[] extraComparisons) {
            return delegate (T a, T b) {
                int result = comparison(a, b);
                int i = 0;
                while (result == 0 && i < extraComparisons.Length) {
                    result = extraComparisons[i++](a, b);
                }
                return result;
            };
        }

        /// <summary>
        /// Same tie-breaking chain as MultiCompare, expressed with Func delegates instead of
        /// Comparison.
        /// </summary>
        public static Func<T, T, int> MultiCompare2<T>(Func<T, T, int> comparison, params Func<T, T, int>[] extraComparisons) {
            return delegate (T a, T b) {
                int result = comparison(a, b);
                int i = 0;
                while (result == 0 && i < extraComparisons.Length) {
                    result = extraComparisons[i++](a, b);
                }
                return result;
            };
        }

        /// <summary>
        /// Returns the first nonzero result from the inspectors in order, or 0 if every inspector
        /// returns 0.
        /// </summary>
        public static Func<T, int> MultiInspect<T>(Func<T, int> inspector, params Func<T, int>[] inspectors) {
            return delegate (T item) {
                int result = inspector(item);
                int i = 0;
                while (result == 0 && i < inspectors.Length) {
                    result = inspectors[i++](item);
                }
                return result;
            };
        }

        /// <summary>
        /// Only adjacent equal items count, so the input must be sorted to find all duplicates;
        /// each repeat is yielded, so [1,1,1,2] gives 1,1.
        /// </summary>
        public static IEnumerable<T> FindDuplicates<T>(this IEnumerable<T> list) where T : IEquatable<T> {
            bool first = true;
            T prev = default(T);
            foreach (T item in list) {
                if (!first && item.Equals(prev)) {
                    yield return item;
                }
                first = false;
                prev = item;
            }
        }

        /// <summary>
        /// Collapses runs of adjacent equal items into one; [1,1,2,1] gives 1,2,1.
        /// </summary>
        public static IEnumerable<T> SkipDuplicates<T>(this IEnumerable<T> list) where T : IEquatable<T> {
            bool first = true;
            T prev = default(T);
            foreach (T item in list) {
                if (first) {
                    first = false;
                    prev = item;
                    yield return item;
                    continue;
                }
                if (!item.Equals(prev)) {
                    yield return item;
                }
                prev = item;
            }
        }

        /// <summary>
        /// Swaps the byte order of a 32-bit value, for example 0x11223344 to 0x44332211; the uint
        /// cast keeps the right shifts from copying the sign bit.
        /// </summary>
        internal static int Reverse(this int i) {
            uint num = (uint)i;
            return (int)((num >> 24) | ((num & 0xFF0000u) >> 8) | ((num & 0xFF00) << 8) | ((num & 0xFF) << 24));
        }

        internal static uint Reverse(this uint ui) {
            return (ui >> 24) | ((ui & 0xFF0000u) >> 8) | ((ui & 0xFF00) << 8) | ((ui & 0xFF) << 24);
        }

        /// <summary>
        /// Throws NullReferenceException rather than ArgumentNullException; otherwise passes t
        /// through for chaining.
        /// </summary>
        internal static T NotNull<T>(this T t) where T : class {
            if (t == null) {
                throw new NullReferenceException("NotNull validation failed");
            }
            return t;
        }

        internal static string NullIfEmpty(this string value) {
            return string.Empty == value ? null : value;
        }

        /// <summary>
        /// Both null and "" count as empty.
        /// </summary>
        internal static string ReplaceIfEmpty(this string value, string newValue) {
            if (value == null || value.Length == 0) {
                return newValue;
            }
            return value;
        }

        /// <summary>
        /// Divides by 1000 or 1024 until the value drops below the base, and the number of
        /// divisions picks the unit. Bytes and the first unit are shown as truncated integers: 1536
        /// with powers of two gives "1 KiB". From the second unit on, two decimals come from an
        /// exact decimal division: 1500000 gives "1.50 MB". ulong.MaxValue reaches index 6 at most,
        /// so the unit arrays are never overrun.
        /// </summary>
        public static string FormatDataSize(ulong size, bool usePowerOfTwo = false) {
            if (size == 0) {
                return "0 bytes";
            }
            ulong value = size;
            ulong unitBase = (uint)(usePowerOfTwo ? 1024 : 1000);
            decimal divisor = decimal.One;
            int unitIndex = 0;
            while (value >= unitBase) {
                divisor *= unitBase;
                value /= unitBase;
                unitIndex++;
            }
            if (unitIndex >= 2) {
                return $"{(decimal)size / divisor:F2} {(usePowerOfTwo ? binaryUnitNames : decimalUnitNames)[unitIndex]}";
            }
            return $"{value} {(usePowerOfTwo ? binaryUnitNames : decimalUnitNames)[unitIndex]}";
        }
        
        public static IEnumerable<string> EnumerateFiles2(string path) {
            if (!string.IsNullOrEmpty(path)) {
                path = Path.GetFullPath(path);
                if (File.Exists(path)) {
                    return Enumerable.Repeat(Path.GetFullPath(path), 1);
                }
                if (Directory.Exists(path)) {
                    return Directory.EnumerateFiles(path, "*.*");
                }
                string directoryName;
                if ((directoryName = Path.GetDirectoryName(path)) != null) {
                    if (Path.GetFileName(directoryName) == "*") {
                        directoryName = Path.GetDirectoryName(directoryName);
                        return Directory.EnumerateFiles(directoryName, Path.GetFileName(path), SearchOption.AllDirectories);
                    }
                    return Directory.EnumerateFiles(directoryName, Path.GetFileName(path), SearchOption.TopDirectoryOnly);
                }
            }
            return Enumerable.Empty<string>();
        }

        /// <summary>
        /// Recursion over a directory is done by hand: top-level files come first, then each
        /// subdirectory's results in turn. For a pattern path, recursion is handed to
        /// SearchOption.AllDirectories instead.
        /// </summary>
        public static IEnumerable<string> EnumerateFiles(string path, bool recursive = false) {
            if (path == null) {
                return Enumerable.Empty<string>();
            }
            if (File.Exists(path)) {
                return Enumerable.Repeat(Path.GetFullPath(path), 1);
            }
            if (Directory.Exists(path)) {
                IEnumerable<string> enumerable = Directory.EnumerateFiles(path, "*.*");
                if (recursive) {
                    return enumerable.Concat(Directory.EnumerateDirectories(path).SelectMany(dir => EnumerateFiles(dir, recursive)));
                }
                return enumerable;
            }
            string directoryName;
            if ((directoryName = Path.GetDirectoryName(path)) != null) {
                return Directory.EnumerateFiles(directoryName, Path.GetFileName(path), recursive ? SearchOption.AllDirectories : SearchOption.TopDirectoryOnly);
            }
            return Enumerable.Empty<string>();
        }

        /// <summary>
        /// Gives a file's directory, or a directory's full path. For a path that is neither, it
        /// returns the directory part of the string as given, without resolving it to a full path.
        /// </summary>
        public static string GetBasePath(string path) {
            if (path != null) {
                if (File.Exists(path)) {
                    return Path.GetDirectoryName(Path.GetFullPath(path));
                }
                if (Directory.Exists(path)) {
                    return Path.GetFullPath(path);
                }
                return Path.GetDirectoryName(path);
            }
            return null;
        }

        /// <summary>
        /// The single-element overloads wrap their arguments in one-element arrays and forward to
        /// the sequence-to-sequence Replace.
        /// </summary>
        public static IEnumerable<T> Replace<T>(this IEnumerable<T> src, T find, T replace, IEqualityComparer<T> cmp = null) {
            return src.Replace(new T[1] { find }, new T[1] { replace }, cmp);
        }

        public static IEnumerable<T> Replace<T>(this IEnumerable<T> src, IEnumerable<T> find, T replace, IEqualityComparer<T> cmp = null) {
            return src.Replace(find, new T[1] { replace }, cmp);
        }

        public static IEnumerable<T> Replace<T>(this IEnumerable<T> src, T find, IEnumerable<T> replace, IEqualityComparer<T> cmp = null) {
            return src.Replace(new T[1] { find }, replace, cmp);
        }

        /// <summary>
        /// Lazily replaces every non-overlapping occurrence of find in src with replace. Elements
        /// read while trying a match are buffered in queue: on a match they are dropped and replace
        /// is yielded; on a failure they go out unchanged. For example, src 1,2,3,2,3 with find 2,3
        /// and replace 9 gives 1,9,9.
        /// </summary>
        public static IEnumerable<T> Replace<T>(this IEnumerable<T> src, IEnumerable<T> find, IEnumerable<T> replace, IEqualityComparer<T> cmp = null) {
            Queue<T> queue = new Queue<T>();
            if (cmp == null) {
                cmp = EqualityComparer<T>.Default;
            }
            using IEnumerator<T> enu = src.GetEnumerator();
            bool complete = false, pending = false;
            // pending means enu already sits on an unread element left by a previous match, so
            // that element is tested before MoveNext is called again.
            while (pending || enu.MoveNext()) {
                pending = false;
                using (IEnumerator<T> subenu = find.GetEnumerator()) {
                    bool matched = true;
                    while (subenu.MoveNext()) {
                        // complete means the source ran out partway through this attempt; find
                        // still has elements, so the match cannot finish.
                        if (complete) {
                            matched = false;
                            break;
                        }
                        queue.Enqueue(enu.Current);
                        if (!cmp.Equals(enu.Current, subenu.Current)) {
                            matched = false;
                            break;
                        }
                        complete = !enu.MoveNext();
                    }
                    if (matched) {
                        queue.Clear();
                        foreach (T replacement in replace) {
                            yield return replacement;
                        }
                        // A match that was not at the very end has already read one element past
                        // it. That element starts the next pass, so it can begin a match too.
                        pending = !complete;
                    }
                    // After a failed attempt this emits, in source order, every element read
                    // during it, including the mismatching one; the next pass then reads a fresh
                    // element.
                    while (queue.Count > 0) {
                        yield return queue.Dequeue();
                    }
                }
            }
        }

        /// <summary>
        /// Maps every index pair i&lt;j to the matching pair of list items.
        /// </summary>
        public static IEnumerable<(T, T)> Pairs<T>(this IReadOnlyList<T> list) {
            return from t in Pairs(list.Count)
                   select (item1: list[t.item1], item2: list[t.item2]);
        }

        /// <summary>
        /// Yields each unordered index pair once with i&lt;j; a count of 3 gives (0,1),(0,2),(1,2),
        /// and a count of 1 or less gives nothing.
        /// </summary>
        public static IEnumerable<(int item1, int item2)> Pairs(int count) {
            for (int i = 0; i < count - 1; i++) {
                for (int j = i + 1; j < count; j++) {
                    yield return (item1: i, item2: j);
                }
            }
        }

        /// <summary>
        /// second is enumerated again for every item of first.
        /// </summary>
        public static IEnumerable<(T1 item1, T2 item2)> CartesianProduct<T1, T2>(this IEnumerable<T1> first, IEnumerable<T2> second) {
            return from firstItem in first
                   from secondItem in second
                   select (firstItem, secondItem);
        }
        
        /// <summary>
        /// Returns replaceWith when value compares equal to compareTo, so Coalesce(0, 0, -1) gives
        /// -1 and any other value passes through unchanged.
        /// </summary>
        public static T Coalesce<T>(T value, T compareTo, T replaceWith) where T : IComparable<T> {
            if (value.CompareTo(compareTo) != 0) {
                return value;
            }
            return replaceWith;
        }

        /// <summary>
        /// The shorter collection always sorts first, and only equal lengths are compared element
        /// by element; so [5] sorts before [1,2].
        /// </summary>
        public static int CompareArrays<T>(this IReadOnlyCollection<T> first, IReadOnlyCollection<T> second) where T : IComparable<T> {
            int result = first.Count.CompareTo(second.Count);
            if (result == 0) {
                foreach (var item in first.Zip(second, (First, Second) => (First, Second))) {
                    if ((result = item.First.CompareTo(item.Second)) != 0) {
                        return result;
                    }
                }
            }
            return result;
        }

        public static T[] Mins<T>(this IEnumerable<T> col, int n) where T : IComparable<T> {
            return col.Mins(n, (T t) => t);
        }

        /// <summary>
        /// Keeps the n items with the smallest keys, in ascending order, using an insertion-sorted
        /// buffer. A new item enters only if it is smaller than the current last, and it is placed
        /// before the first larger entry, so earlier items win ties. For n=2, input 5,3,4 goes [5]
        /// → [3,5] → [3,4].
        /// </summary>
        public static T[] Mins<T, K>(this IEnumerable<T> col, int n, Func<T, K> keySelector) where K : IComparable<K> {
            T[] array = new T[n];
            int num = 0;
            foreach (T item in col) {
                if (num == 0) {
                    array[num++] = item;
                    continue;
                }
                if (keySelector(item).CompareTo(keySelector(array[num - 1])) < 0) {
                    for (int i = 0; i < num; i++) {
                        if (keySelector(item).CompareTo(keySelector(array[i])) < 0) {
                            if (i + 1 < n) {
                                // Shifts the tail right by one to make room; once the buffer is
                                // full, the largest entry falls off the end.
                                Array.Copy(array, i, array, i + 1, n - i - 1);
                            }
                            array[i] = item;
                            num = Math.Min(num + 1, n);
                            break;
                        }
                    }
                    continue;
                }
                if (num < n) {
                    array[num] = item;
                    num++;
                }
            }
            // Fewer than n items in the source leave a shorter result rather than trailing default
            // values.
            if (num < n) {
                array = array.Take(num).ToArray();
            }
            return array;
        }

        public static double? WeightedAverage<T>(this IEnumerable<T> col, Func<T, double?> valueSelector, Func<T, double?> weightSelector) {
            return col.WeightedAverage(valueSelector, weightSelector, out var _);
        }

        /// <summary>
        /// Items whose value or weight is null are skipped entirely. For values 2 and 4 with
        /// weights 1 and 3, the result is (2+12)/4 = 3.5. A total weight of zero, including an
        /// empty input, returns null, and weightSum receives the total either way.
        /// </summary>
        public static double? WeightedAverage<T>(this IEnumerable<T> col, Func<T, double?> valueSelector, Func<T, double?> weightSelector, out double weightSum) {
            double weightedSum = 0.0, totalWeight = 0.0;
            foreach (T item in col) {
                double? value = valueSelector(item);
                double? weight = weightSelector(item);
                if (value.HasValue && weight.HasValue) {
                    weightedSum += value.Value * weight.Value;
                    totalWeight += weight.Value;
                }
            }
            weightSum = totalWeight;
            if (totalWeight != 0.0) {
                return weightedSum / totalWeight;
            }
            return null;
        }

        /// <summary>
        /// Returns null when no item has a value, which separates "no data" from a real sum of 0.
        /// </summary>
        public static double? AlternateSum<T>(this IEnumerable<T> col, Func<T, double?> selector) {
            double sum = 0.0;
            bool anyValue = false;
            foreach (T item in col) {
                double? value = selector(item);
                if (value.HasValue) {
                    anyValue = true;
                    sum += value.Value;
                }
            }
            if (!anyValue) {
                return null;
            }
            return sum;
        }

        /// <summary>
        /// Nullable types are unwrapped and checked recursively. Apart from those, it returns true
        /// only for int, long, double, short, uint, ushort, ulong, float, decimal and byte.
        /// </summary>
        public static bool IsNumeric(this Type type) {
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(Nullable<>)) {
                return Nullable.GetUnderlyingType(type).IsNumeric();
            }
            if (!(type == typeof(int))
                && !(type == typeof(long))
                && !(type == typeof(double))
                && !(type == typeof(short))
                && !(type == typeof(uint))
                && !(type == typeof(ushort))
                && !(type == typeof(ulong))
                && !(type == typeof(float))
                && !(type == typeof(decimal))) {
                return type == typeof(byte);
            }
            return true;
        }

        /// <summary>
        /// An empty sequence gives null; otherwise the minimum and maximum come from a single
        /// foreach pass.
        /// </summary>
        public static (double, double)? CalcMinMax(this IEnumerable<double> e) {
            if (e == null) {
                throw new ArgumentNullException("e");
            }
            if (!e.Any()) {
                return null;
            }
            // The starting values are extreme sentinels that the first item always replaces,
            // unless that item is NaN, since every comparison with NaN is false.
            double min = double.MaxValue;
            double max = double.MinValue;
            foreach (double item in e) {
                if (item < min) {
                    min = item;
                }
                if (item > max) {
                    max = item;
                }
            }
            return (min, max);
        }

        /// <summary>
        /// Uses Windows identity APIs to test whether the current process token belongs to the
        /// built-in Administrators role.
        /// </summary>
        public static bool IsAdmin() {
            using System.Security.Principal.WindowsIdentity identity = System.Security.Principal.WindowsIdentity.GetCurrent();
            System.Security.Principal.WindowsPrincipal windowsPrincipal = new System.Security.Principal.WindowsPrincipal(identity);
            if (windowsPrincipal.IsInRole(System.Security.Principal.WindowsBuiltInRole.Administrator)) {
                return true;
            }
            return false;
        }
    }
}
