/*
 * Gives net48 code the shapes of newer .NET calls, built from older members, so call sites compile
 * unchanged.
 */
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;

namespace System;

/// <summary>
/// Calls of newer .NET that net48 lacks, for the code written against them.
/// </summary>
internal static class NetFrameworkCompat
{
    /// <summary>
    /// Blocks the calling thread until the async read finishes.
    /// </summary>
    internal static IO.Stream ReadAsStream(this HttpContent content) => content.ReadAsStreamAsync().GetAwaiter().GetResult();

    internal static bool StartsWith(this string s, char value) => s.Length > 0 && s[0] == value;

    internal static bool Contains(this string s, string value, StringComparison comparisonType) => s.IndexOf(value, comparisonType) >= 0;

    /// <summary>
    /// Leaves an existing entry untouched and returns false, where Add would throw.
    /// </summary>
    internal static bool TryAdd<TKey, TValue>(this Dictionary<TKey, TValue> dictionary, TKey key, TValue value)
    {
        if (dictionary.ContainsKey(key))
            return false;
        dictionary.Add(key, value);
        return true;
    }

    /// <summary>
    /// On a missing key, value is default and the method returns false.
    /// </summary>
    internal static bool Remove<TKey, TValue>(this Dictionary<TKey, TValue> dictionary, TKey key, out TValue value)
        => dictionary.TryGetValue(key, out value) && dictionary.Remove(key);

    internal static IEnumerable<T> DistinctBy<T, TKey>(this IEnumerable<T> source, Func<T, TKey> keySelector)
    {
        var seen = new HashSet<TKey>();
        foreach (var item in source)
            if (seen.Add(keySelector(item)))
                yield return item;
    }

    /// <summary>
    /// Keys met in first go into the set too, so each key yields at most one item. With second {1}
    /// and items keyed 1, 2, 2, only the first item keyed 2 comes out.
    /// </summary>
    internal static IEnumerable<T> ExceptBy<T, TKey>(this IEnumerable<T> first, IEnumerable<TKey> second, Func<T, TKey> keySelector)
    {
        var seen = new HashSet<TKey>(second);
        foreach (var item in first)
            if (seen.Add(keySelector(item)))
                yield return item;
    }

    internal static IEnumerable<T> IntersectBy<T, TKey>(this IEnumerable<T> first, IEnumerable<TKey> second, Func<T, TKey> keySelector)
    {
        var keys = new HashSet<TKey>(second);
        foreach (var item in first)
            if (keys.Remove(keySelector(item)))
                yield return item;
    }
}
