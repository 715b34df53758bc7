using System.Diagnostics.CodeAnalysis;

namespace Search
{
    /// <summary>
    /// Binary-search helpers for ordered read-only lists. Every comparison delegate here takes a
    /// list item and must return negative when the searched key is smaller than the item, zero on a
    /// match and positive when it is larger; a list not ordered that way gives undefined results,
    /// not an exception.
    /// </summary>
    public static class ListSearchExtensions
    {
        /// <summary>
        /// Tries to find a value in an ordered list using binary search. Returns the found value or null
        /// if the value is not found.
        /// </summary>
        /// <typeparam name="T">The value type.</typeparam>
        /// <param name="list">The ordered list.</param>
        /// <param name="value">The value to search for.</param>
        /// <param name="comparison">The comparer - the result of the
        /// method should be negative, zero, or positive, depending on whether t
        /// the searched value is smaller, equal, or greater than the first argument.
        /// If null, evaluates to 'x, y' => Comparer default compare x, y.</param>
        /// <returns>The value.</returns>
        /// <exception cref="ArgumentNullException" />
        public static T? Find<T>(this IReadOnlyList<T> list, T value, Comparison<T>? comparison = null)
            where T : struct => list.Find(value, item => item, comparison);

        /// <summary>
        /// Tries to find a value in an ordered list using binary search. Returns the found value or null
        /// if the value is not found.
        /// </summary>
        /// <typeparam name="T">The value type.</typeparam>
        /// <typeparam name="TKey">The value key type.</typeparam>
        /// <param name="list">The ordered list.</param>
        /// <param name="key">The key to search for.</param>
        /// <param name="keySelector">The func to convert items to keys.</param>
        /// <param name="comparison">The comparer - the result of the
        /// method should be negative, zero, or positive, depending on whether t
        /// the searched value is smaller, equal, or greater than the first argument.
        /// If null, evaluates to 'x, y' => Comparer default compare x, y.</param>
        /// <returns>The value.</returns>
        /// <exception cref="ArgumentNullException" />
        public static T? Find<T, TKey>(this IReadOnlyList<T> list, TKey key, Func<T, TKey> keySelector,
            Comparison<TKey>? comparison = null) where T : struct => list.Find(
            item => (comparison ?? Comparer<TKey>.Default.Compare)(key, keySelector(item)));

        /// <summary>
        /// Tries to find a value in an ordered list using binary search. Returns the found value or null
        /// if the value is not found.
        /// </summary>
        /// <typeparam name="T">The value type.</typeparam>
        /// <param name="list">The ordered list.</param>
        /// <param name="comparison">The comparer - the result of the
        /// method should be negative, zero, or positive, depending on whether t
        /// the searched value is smaller, equal, or greater than some partial key
        /// represented as the parameter of the comparer..</param>
        /// <returns>The value.</returns>
        /// <exception cref="ArgumentNullException" />
        public static T? Find<T>(this IReadOnlyList<T> list, Func<T, int> comparison) where T : struct
        {
            // Any non-negative index is a hit. With duplicates it is whichever equal element the
            // bisection reached first, not necessarily the first one.
            var index = BinarySearch(list, comparison);
            return index < 0 ? null : list[index];
        }

        /// <summary>
        /// Finds a value in an ordered list using binary search. Throws
        /// <see cref="KeyNotFoundException"/> if the value is not found.
        /// </summary>
        /// <typeparam name="T">The value type.</typeparam>
        /// <param name="list">The ordered list.</param>
        /// <param name="value">The value to search for.</param>
        /// <param name="comparison">The comparer - the result of the
        /// method should be negative, zero, or positive, depending on whether t
        /// the searched value is smaller, equal, or greater than the first argument.
        /// If null, evaluates to 'x, y' => Comparer default compare x, y.</param>
        /// <returns>The value.</returns>
        /// <exception cref="ArgumentNullException" />
        /// <exception cref="KeyNotFoundException" />
        public static T Get<T>(this IReadOnlyList<T> list, T value, Comparison<T>? comparison = null)
            where T : struct => list.Get(value, item => item, comparison);

        /// <summary>
        /// Finds a value in an ordered list using binary search. Throws
        /// <see cref="KeyNotFoundException"/> if the value is not found.
        /// </summary>
        /// <typeparam name="T">The value type.</typeparam>
        /// <typeparam name="TKey">The value key type.</typeparam>
        /// <param name="list">The ordered list.</param>
        /// <param name="key">The key to search for.</param>
        /// <param name="keySelector">The func to convert items to keys.</param>
        /// <param name="comparison">The comparer - the result of the
        /// method should be negative, zero, or positive, depending on whether t
        /// the searched value is smaller, equal, or greater than the first argument.
        /// If null, evaluates to 'x, y' => Comparer default compare x, y.</param>
        /// <returns>The value.</returns>
        /// <exception cref="ArgumentNullException" />
        /// <exception cref="KeyNotFoundException" />
        public static T Get<T, TKey>(this IReadOnlyList<T> list, TKey key, Func<T, TKey> keySelector,
            Comparison<TKey>? comparison = null) where T :
            struct => list.Get(item => (comparison ?? Comparer<TKey>.Default.Compare)(key, keySelector(item)));

        /// <summary>
        /// Finds a value in an ordered list using binary search. Throws
        /// <see cref="KeyNotFoundException"/> if the value is not found.
        /// </summary>
        /// <typeparam name="T">The value type.</typeparam>
        /// <param name="list">The ordered list.</param>
        /// <param name="comparison">The comparer - the result of the
        /// method should be negative, zero, or positive, depending on whether t
        /// the searched value is smaller, equal, or greater than some partial key
        /// represented as the parameter of the comparer..</param>
        /// <returns>The value.</returns>
        /// <exception cref="ArgumentNullException" />
        /// <exception cref="KeyNotFoundException" />
        public static T Get<T>(this IReadOnlyList<T> list, Func<T, int> comparison) where T : struct
        {
            // Find returns null for a miss, which is the only signal turned into an exception
            // here; T being a struct keeps a found default(T) distinct from a miss.
            T? val = list.Find(comparison);
            if (!val.HasValue)
                throw new KeyNotFoundException("The specified key was not found in the list.");
            // HasValue was checked just above, so this is the found value.
            return val.GetValueOrDefault();
        }

        /// <summary>
        /// Checks if an element is contained in the list, with the comapred value
        /// to the list elements. Uses the binary search algorithm to avoid going 
        /// through the whole list.
        /// </summary>
        /// <typeparam name="T">The value type.</typeparam>
        /// <param name="list">The ordered list to search in.</param>
        /// <param name="value">The searched value.</param>
        /// <param name="comparison">The comparer - the result of the
        /// method should be negative, zero, or positive, depending on whether t
        /// the searched value is smaller, equal, or greater than the first argument.
        /// If null, evaluates to 'x, y' => Comparer default compare x, y.</param>
        public static bool ContainsKey<T>(this IReadOnlyList<T> list, T value, Comparison<T>? comparison = null) =>
            list.ContainsKey(value, item => item, comparison);

        /// <summary>
        /// Checks if an element is contained in the list, with the comapred value
        /// to the list elements. Uses the binary search algorithm to avoid going 
        /// through the whole list.
        /// </summary>
        /// <typeparam name="T">The value type.</typeparam>
        /// <param name="list">The ordered list to search in.</param>
        /// <param name="key">The searched key.</param>
        /// <param name="keySelector">The value to key selection function.</param>
        /// <param name="comparison">The comparer - the result of the
        /// method should be negative, zero, or positive, depending on whether t
        /// the searched value is smaller, equal, or greater than the first argument.
        /// If null, evaluates to 'x, y' => Comparer default compare x, y.</param>
        public static bool ContainsKey<T, TKey>(this IReadOnlyList<T> list, TKey key, Func<T, TKey> keySelector,
            Comparison<TKey>? comparison = null) => list.ContainsKey(
            item => (comparison ?? Comparer<TKey>.Default.Compare)(key, keySelector(item)));

        /// <summary>
        /// Checks if an element is contained in the list, with the comapred value
        /// to the list elements. Uses the binary search algorithm to avoid going 
        /// through the whole list.
        /// </summary>
        /// <typeparam name="T">The value type.</typeparam>
        /// <param name="list">The ordered list to search in.</param>
        /// <param name="comparison">The comparer - the result of the
        /// method should be negative, zero, or positive, depending on whether t
        /// the searched value is smaller, equal, or greater than the first argument.
        /// If null, evaluates to 'x, y' => Comparer default compare x, y.</param>
        public static bool ContainsKey<T>(this IReadOnlyList<T> list, Func<T, int> comparison) =>
            BinarySearch(list, comparison) >= 0;

        /// <summary>
        /// Perform a binary search for an index in a list that matches the given
        /// criteria using a comparer function for the given list elements and the
        /// searched item.
        /// </summary>
        /// <param name="list">The ordered list to search in.</param>
        /// <param name="value">The value to search for.</param>
        /// <param name="comparison">The comparer function for the given list elements
        /// and the searched item. The result of the
        /// method should be negative, zero, or positive, depending on whether t
        /// the searched value is smaller, equal, or greater than the first argument.
        /// If null, evaluates to 'x, y' => Comparer default compare x, y.</param>
        /// <param name="findFirstOccurrence">Finds the firt occurrence of matching value 
        /// elements in the list.</param>
        /// <param name="from">The start element for the search range.</param>
        /// <param name="count">The count for the search range.<br />
        /// For not specifying a custom range, set to -1.</param>
        /// <exception cref="ArgumentNullException" />
        /// <exception cref="ArgumentException" />
        /// <exception cref="ArgumentOutOfRangeException" />
        /// <returns>If value is found, returns an index of the found element.<br />
        /// If value is not found, returns the bitwise complement of the index of the
        /// first element in the list that does not match the criteria.<br />
        /// This index can be bitwise complemented again to obtain the index of an
        /// element that can be converted into a sorted list by inserting <paramref name="value"/>
        /// at this index.</returns>
        public static int BinarySearch<T>(this IReadOnlyList<T> list, T value, Comparison<T>? comparison = null,
            bool findFirstOccurrence = false, int from = 0, int count = -1) =>
            list.BinarySearch(value, item => item, comparison, findFirstOccurrence, from, count);

        /// <summary>
        /// Perform a binary search for an index of a value in an ordered list. Uses the
        /// comparer function and key selection function.
        /// </summary>
        /// <typeparam name="T">The value type.</typeparam>
        /// <typeparam name="TKey">The key type.</typeparam>
        /// <param name="list">The ordered list to search in.</param>
        /// <param name="key">The key of the value to search for.</param>
        /// <param name="keySelector">Selector func from the enumerator value to a key type
        /// value.</param>
        /// <param name="comparison">The comparer function for the given list keys
        /// and the searched item. The result of the
        /// method should be negative, zero, or positive, depending on whether t
        /// the searched value is smaller, equal, or greater than the first argument.
        /// If null, evaluates to 'x, y' => Comparer default compare x, y.</param>
        /// <param name="findFirstOccurrence">Finds the firt occurrence of matching value 
        /// elements in the list.</param>
        /// <param name="from">The start element for the search range.</param>
        /// <param name="count">The count for the search range.<br />
        /// For not specifying a custom range, set to -1.</param>
        /// <exception cref="ArgumentNullException" />
        /// <exception cref="ArgumentException" />
        /// <exception cref="ArgumentOutOfRangeException" />
        /// <returns>If value is found, returns an index of the found element.<br />
        /// If value is not found, returns the bitwise complement of the index of the
        /// first element in the list that does not match the criteria.<br />
        /// This index can be bitwise complemented again to obtain the index of an
        /// element that can be converted into a sorted list by inserting <paramref name="key"/>
        /// at this index.</returns>
        public static int BinarySearch<T, TKey>(this IReadOnlyList<T> list, TKey key, Func<T, TKey> keySelector,
            Comparison<TKey>? comparison = null, bool findFirstOccurrence = false, int from = 0,
            int count = -1) => keySelector is null
                ? throw new ArgumentNullException(nameof(keySelector))
                : list.BinarySearch(item => (comparison ?? Comparer<TKey>.Default.Compare)(key,
                keySelector(item)), findFirstOccurrence, from, count);

        /// <summary>
        /// Perform a binary search for an index in a list that matches the given
        /// criteria using a comparer function for the given list elements.
        /// </summary>
        /// <param name="list">The ordered list to search in.</param>
        /// <param name="comparison">The comparer function for the given list elements
        /// and the searched item. The result of the
        /// method should be negative, zero, or positive, depending on whether t
        /// the searched value is smaller, equal, or greater than the first argument.</param>
        /// <param name="findFirstOccurrence">Finds the firt occurrence of matching value 
        /// elements in the list.</param>
        /// <param name="from">The start element for the search range.</param>
        /// <param name="count">The count for the search range.<br />
        /// For not specifying a custom range, set to -1.</param>
        /// <exception cref="ArgumentNullException" />
        /// <exception cref="ArgumentException" />
        /// <exception cref="ArgumentOutOfRangeException" />
        public static int BinarySearch<T>(this IReadOnlyList<T> list, Func<T, int> comparison,
            bool findFirstOccurrence = false, int from = 0, int count = -1)
        {
            // Null checks come before count is derived, because deriving count reads list.Count.
            if (list is null) throw new ArgumentNullException(nameof(list));
            if (comparison is null) throw new ArgumentNullException(nameof(comparison));
            // A negative count means "to the end of the list from from". For example, with 10
            // items and from = 3, count becomes 7. This runs before the range checks, so a from
            // beyond Count leads to a negative count and is reported against count.
            if (count < 0) count = list.Count - from;
            if (from < 0) throw new ArgumentOutOfRangeException(nameof(from), "Value must be non-negative.");
            if (count < 0) throw new ArgumentOutOfRangeException(nameof(count), "Value must be non-negative.");
            // from + count can overflow int for very large arguments, and the result would then
            // pass this check.
            if (from + count > list.Count) throw new ArgumentException(
                "The specified range is outside the bounds of the list.");
            // l and r are inclusive bounds; an empty range (count = 0) makes r = from - 1, so the
            // loop never runs and ~from is returned.
            int l = from;
            int r = from + count - 1;
            int resultRightCand = -1;
            while (l <= r)
            {
                // Written as l + (r - l) / 2 rather than (l + r) / 2 so that the sum cannot
                // overflow for indices near int.MaxValue.
                int i = l + ((r - l) / 2); // i = middle index
                // The comparison is evaluated once per step; for file-backed lists each call reads
                // and parses a record.
                var cmp = comparison(list[i]);
                if (cmp < 0)
                    r = i - 1; // "discard" all greater
                else if (cmp > 0)
                    l = i + 1; // "discard" all smaller
                else if (!findFirstOccurrence) 
                    return i; // found, all the data is "localized" around
                else // findFirstOccurrence is true
                {
                    // On a match in first-occurrence mode the search keeps going left. When the
                    // loop ends, l is one past the last index known to sort before the key, so the
                    // last recorded hit is the leftmost match. For example, with keys [1,2,2,2,3]
                    // and key 2, the hits recorded are 2 then 1, and 1 is returned.
                    resultRightCand = i; // this is the right boundary, but left could be smaller, so search until l 
                    r = i - 1;
                }
            }
            // On a miss, ~l is always negative (for l = 0 it is -1), and ~~l gives the insertion
            // point inside the searched range. With keys [1,3,5] and key 4 the loop ends with l =
            // 2 and returns -3.
            return resultRightCand == -1
                ? ~l // return bitwise negated l where l is the first element for which comparison function returned value < 0
                : resultRightCand; // was found at some point
        }

        /// <summary>
        /// Perform a binary search on an ordered list starting with the position nearest to the hit.<br />
        /// Returns all the consecutive matching items, starting with the first occurrence.
        /// </summary>
        /// <typeparam name="T">The type of the values.</typeparam>
        /// <param name="list">The list to search in.</param>
        /// <param name="value">The value to search for.</param>
        /// <param name="comparison">The comparer - the result of the
        /// method should be negative, zero, or positive, depending on whether t
        /// the searched value is smaller, equal, or greater than the first argument.
        /// If null, evaluates to 'x, y' => Comparer default compare x, y.</param>
        /// <param name="from">The start element for the search range.</param>
        /// <param name="count">The count for the search range.<br />
        /// For not specifying a custom range, set to -1.</param>
        public static IEnumerable<T> BinarySearchMany<T>(this IReadOnlyList<T> list, T value,
            Comparison<T>? comparison = null, int from = 0, int count = -1) =>
            list.BinarySearchMany(value, item => item, comparison, from, count);

        /// <summary>
        /// Perform a binary search on an ordered list starting with the position nearest to the hit.<br />
        /// Returns all the consecutive matching items, starting with the first occurrence.
        /// </summary>
        /// <typeparam name="T">The type of the values.</typeparam>
        /// <param name="list">The list to search in.</param>
        /// <param name="key">The key of value to search for.</param>
        /// <param name="keySelector">Selector func from the enumerator value to a key type
        /// value.</param>
        /// <param name="comparison">The comparer - the result of the
        /// method should be negative, zero, or positive, depending on whether t
        /// the searched value is smaller, equal, or greater than the first argument.
        /// If null, evaluates to 'x, y' => Comparer default compare x, y.</param>
        /// <param name="from">The start element for the search range.</param>
        /// <param name="count">The count for the search range.<br />
        /// For not specifying a custom range, set to -1.</param>
        public static IEnumerable<T> BinarySearchMany<T, TKey>(this IReadOnlyList<T> list, TKey key,
            Func<T, TKey> keySelector, Comparison<TKey>? comparison = null, int from = 0,
            int count = -1) => keySelector is null
                ? throw new ArgumentNullException(nameof(keySelector))
                : list.BinarySearchMany(item => (comparison ?? Comparer<TKey>.Default.Compare)(
                    key, keySelector(item)), from, count);

        /// <summary>
        /// Perform a binary search on an ordered list starting with the position nearest to the hit.<br />
        /// Returns all the consecutive matching items, starting with the first occurrence.
        /// </summary>
        /// <typeparam name="T">The type of the values.</typeparam>
        /// <param name="list">The list to search in.</param>
        /// <param name="comparison">The comparer that performs the search for a key stated as the parameter.
        /// It should return 0 if an element matches the key, and a negative or positive
        /// number otherwise, in accordance with the list order.</param>
        /// <param name="from">The start element for the search range.</param>
        /// <param name="count">The count for the search range.<br />
        /// For not specifying a custom range, set to -1.</param>
        public static IEnumerable<T> BinarySearchMany<T>(this IReadOnlyList<T> list, Func<T, int> comparison,
            int from = 0, int count = -1)
        {
            // First-occurrence mode is needed so that the forward scan below starts at the
            // leftmost match and yields every equal item exactly once.
            var pos = list.BinarySearch(comparison, true, from, count);
            if (pos < 0) yield break;
            // Count is derived again, as in BinarySearch, so the scan stops at the same range end
            // the search used instead of running to the end of the list.
            if (count < 0) count = list.Count - from;
            int upperBound = from + count;
            // The scan relies on equal items being adjacent, which holds for a correctly ordered
            // list. The bounds check comes first so list[pos] is never read past the range. The
            // sequence is lazy: nothing is searched until enumeration starts, and argument errors
            // surface then too.
            while (pos < upperBound && comparison(list[pos]) == 0)
                yield return list[pos++];
        }

        /// <summary>
        /// Perform a binary search on an ordered list starting with the item position
        /// index nearest to the hit. Returns a sequence of indices of items
        /// equal to provided <paramref name="value"/> argument, if any such items
        /// are found. Returns an empty sequence otherwise.
        /// </summary>
        /// <typeparam name="T">The type of the values.</typeparam>
        /// <param name="list">The list to search in.</param>
        /// <param name="value">The value to search for.</param>
        /// <param name="comparison">The comparer - the result of the
        /// method should be negative, zero, or positive, depending on whether t
        /// the searched value is smaller, equal, or greater than the first argument.
        /// If null, evaluates to 'x, y' => Comparer default compare x, y.</param>
        /// <param name="from">The start element for the search range.</param>
        /// <param name="count">The count for the search range.<br />
        /// For not specifying a custom range, set to -1.</param>
        public static IEnumerable<int> BinarySearchPositions<T>(this IReadOnlyList<T> list, T value,
            Comparison<T>? comparison = null, int from = 0, int count = -1) =>
            list.BinarySearchPositions(value, item => item, comparison, from, count);

        /// <summary>
        /// Perform a binary search on an ordered list starting with the item position
        /// index nearest to the hit. Returns a sequence of indices of items
        /// equal to provided <paramref name="key"/> argument, if any such items
        /// are found. Returns an empty sequence otherwise.
        /// </summary>
        /// <typeparam name="T">The type of the values.</typeparam>
        /// <typeparam name="TKey">The type of keys.</typeparam>
        /// <param name="list">The list to search in.</param>
        /// <param name="key">The key of value to search for.</param>
        /// <param name="keySelector">Selector func from the enumerator value to a key type
        /// value.</param>
        /// <param name="comparison">The comparer - the result of the
        /// method should be negative, zero, or positive, depending on whether t
        /// the searched value is smaller, equal, or greater than the first argument.
        /// If null, evaluates to 'x, y' => Comparer default compare x, y.</param>
        /// <param name="from">The start element for the search range.</param>
        /// <param name="count">The count for the search range.<br />
        /// For not specifying a custom range, set to -1.</param>
        public static IEnumerable<int> BinarySearchPositions<T, TKey>(this IReadOnlyList<T> list, TKey key,
            Func<T, TKey> keySelector, Comparison<TKey>? comparison = null, int from = 0,
            int count = -1) => keySelector is null
                ? throw new ArgumentNullException(nameof(keySelector))
                : list.BinarySearchPositions(item => (comparison ?? Comparer<TKey>.Default.Compare)(
                    key, keySelector(item)), from, count);

        /// <summary>
        /// Perform a binary search on an ordered list starting with the item position
        /// index nearest to the hit. Returns a sequence of indices of items
        /// that return <param name="comparison"/> argument zero value, if any such items
        /// are found. Returns an empty sequence otherwise.
        /// </summary>
        /// <typeparam name="T">The type of the values.</typeparam>
        /// <param name="list">The list to search in.</param>
        /// <param name="comparison">The comparer that performs the search for a key stated as the parameter.
        /// It should return 0 if an element matches the key, and a negative or positive
        /// number otherwise, in accordance with the list order.</param>
        /// <param name="from">The start element for the search range.</param>
        /// <param name="count">The count for the search range.<br />
        /// For not specifying a custom range, set to -1.</param>
        public static IEnumerable<int> BinarySearchPositions<T>(this IReadOnlyList<T> list,
            Func<T, int> comparison, int from = 0, int count = -1)
        {
            // Same as BinarySearchMany but yielding indices; the leftmost start guarantees
            // ascending, gap-free positions.
            var pos = list.BinarySearch(comparison, true, from, count);
            if (pos < 0) yield break;
            if (count < 0) count = list.Count - from;
            int upperBound = from + count;
            // Indices stay within [from, from + count) and belong to consecutive items that all
            // compare as zero.
            while (pos < upperBound && comparison(list[pos]) == 0)
                yield return pos++;
        }
    }
}
