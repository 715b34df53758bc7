namespace Utils.Parsing;

/// <summary>
/// Provides a high-performance extension method for splitting CSV lines.
/// </summary>
public static class Csv
{
    /// <summary>
    /// Splits a CSV string into columns using a |<see cref="Memory{T}"/>|-based, 
    /// character-by-character algorithm. This method is a high-performance alternative to other 
    /// splitting techniques as it avoids creating intermediate strings during the parsing phase.
    /// </summary>
    /// <remarks>
    /// The result is a memory-efficient <see cref="StringParts"/> object. The memory copy and 
    /// unescaping operations are only performed when the result object is accessed via its index 
    /// or by being converted to an array.
    /// </remarks>
    /// <param name="line">The string to split.</param>
    /// <param name="separator">The character used to separate each column. The default is ','.</param>
    /// <param name="quote">The character used for quoting. The default is '"'.</param>
    /// <param name="numberOfColumns">The maximum number of columns to return. The default is unlimited.</param>
    /// <param name="safetyMode">Defines thread-safety for lazy conversion. Use <see cref="CsvThreadSafetyMode.Full"/> for shared results, or <see cref="CsvThreadSafetyMode.None"/> (default) for single-threaded scenarios.</param>
    /// <returns>
    /// A <see cref="StringParts"/> object containing all the columns found. 
    /// Returns null if <paramref name="line"/> is null.
    /// </returns>
    [return: System.Diagnostics.CodeAnalysis.NotNullIfNotNull(nameof(line))]
    public static StringParts? CsvSplit(this string? line, char separator = ',', char quote = '"', int numberOfColumns = int.MaxValue, CsvThreadSafetyMode safetyMode = CsvThreadSafetyMode.None)
    {
        // A null line yields null rather than an empty result, matching the NotNullIfNotNull
        // contract; an empty line yields one empty part.
        if (line == null)
            return null;

        // Only boundaries are computed here; no substring is allocated until a part is read.
        var parts = ParseLineCharByChar(line.AsSpan(), separator, quote, numberOfColumns);
        // The result keeps a reference to the original string memory, so the line stays alive as
        // long as the parts object does.
        return new StringParts(line.AsMemory(), parts, quote, safetyMode);
    }

    /// <summary>
    /// Parses a line character by character to determine the boundaries of each part.
    /// </summary>
    /// <returns>A list of tuples, where each contains the start index, length, and unescape flag for a part.</returns>
    private static List<(int Start, int Length, bool NeedsUnescape)> ParseLineCharByChar(ReadOnlySpan<char> line, char separator, char quote, int numberOfColumns)
    {
        var parts = new List<(int Start, int Length, bool NeedsUnescape)>();
        int i = 0;

        // Stops once numberOfColumns parts are found; the rest of the line is ignored, not merged
        // into the last part. For example, "a,b,c" with 2 columns gives "a" and "b".
        while (i < line.Length && parts.Count < numberOfColumns)
        {
            int startIndex, length;
            bool needsUnescape = false;

            // A field is treated as quoted only when the quote is its first character; a quote in
            // the middle of an unquoted field is kept literally.
            if (line[i] == quote)
            {
                startIndex = i + 1;
                int lastQuoteIndex = startIndex;
                for (; lastQuoteIndex < line.Length; lastQuoteIndex++)
                {
                    if (line[lastQuoteIndex] == quote)
                    {
                        // A doubled quote inside a quoted field is an escaped quote, so the scan
                        // skips both characters and marks the part for unescaping.
                        if (lastQuoteIndex + 1 < line.Length && line[lastQuoteIndex + 1] == quote)
                        {
                            needsUnescape = true;
                            lastQuoteIndex++;
                        }
                        else break;
                    }
                }

                // If no closing quote is found, the loop ends at the line end and the part runs to
                // the end of the line.
                length = lastQuoteIndex - startIndex;
                // Skips the closing quote and any characters between it and the next separator,
                // so "\"a\"x,b" gives "a" and "b".
                i = lastQuoteIndex + 1;
                while (i < line.Length && line[i] != separator)
                    i++;

                // For "\"a\",b", the quoted part is "a" at start 1 with length 1, and i moves to
                // 4, the start of "b".
                if (i < line.Length && line[i] == separator)
                    i++;
            }
            else
            {
                startIndex = i;
                // The search is relative to i, so separatorIndex is also the length of the field.
                int separatorIndex = line.Slice(i).IndexOf(separator);

                if (separatorIndex == -1)
                {
                    length = line.Length - i;
                    i = line.Length;
                }
                else
                {
                    length = separatorIndex;
                    i += separatorIndex + 1;
                }
            }

            parts.Add((startIndex, length, needsUnescape));
        }

        // Handle trailing separator case only when all requested columns are not yet parsed
        if (i == line.Length && parts.Count < numberOfColumns)
        {
            // Checks the last character only. For a quoted last field such as "\"a\"", the last
            // character is a quote, so no extra part is added. An empty line is one empty part.
            bool hasTrailingSeparator = line.IsEmpty || line[^1] == separator;
            if (hasTrailingSeparator)
                parts.Add((i, 0, false));
        }

        return parts;
    }

    /// <summary>
    /// Represents the collection of string parts resulting from a CSV split operation.
    /// </summary>
    /// <remarks>
    /// This object is memory-efficient because it only stores the start indices and lengths of each substring.
    /// The actual string creation and unescaping only happens upon access (e.g., via the indexer or ToArray()).
    /// The cached conversion is thread-safe only with <see cref="CsvThreadSafetyMode.Full"/>.
    /// </remarks>
    public sealed class StringParts : IReadOnlyList<string> 
    {
        private readonly (int Start, int Length, bool NeedsUnescape)[] _parts;
        private readonly ReadOnlyMemory<char> _source;
        private readonly CsvThreadSafetyMode _safetyMode;
        /// <summary>
        /// Volatile so a thread that checks for a non-null cache sees the array published by the
        /// locking thread.
        /// </summary>
        private volatile string[]? _convertedCache;
        private readonly object? _conversionLock;
        private readonly string _quoteString;
        private readonly string _doubleQuoteString;

        internal StringParts(ReadOnlyMemory<char> source, List<(int Start, int Length, bool NeedsUnescape)> parts, char quote, CsvThreadSafetyMode safetyMode)
        {
            _source = source;
            // Copied into an array so later changes to the list cannot affect this object.
            _parts = parts.ToArray();
            _quoteString = new string(quote, 1);
            _doubleQuoteString = new string(quote, 2);
            _safetyMode = safetyMode;

            // Only create the lock object if full thread safety is requested to save resources
            if (_safetyMode == CsvThreadSafetyMode.Full)
                _conversionLock = new object();
        }

        public string this[int index]
        {
            get
            {
                // Once ToArray has run, reads come from the cache; before that, every read
                // allocates a new string.
                if (_convertedCache != null)
                    return _convertedCache[index];

                var (start, length, needsUnescape) = _parts[index];
                var memory = _source.Span.Slice(start, length);

                // Unescaping happens only for parts that contain doubled quotes, so most parts
                // avoid the Replace call.
                if (needsUnescape)
                    return memory.ToString().Replace(_doubleQuoteString, _quoteString);
                else
                    return memory.ToString();
            }
        }

        public int Count => _parts.Length;

        /// <summary>
        /// Converts the parts to a standard string array. Results are cached for subsequent calls.
        /// The conversion is thread-safe when <see cref="CsvThreadSafetyMode.Full"/> is used.
        /// </summary>
        /// <returns>An array of strings.</returns>
        public string[] ToArray()
        {
            if (_convertedCache != null)
                return _convertedCache;

            // In None mode, concurrent first calls may each build an array; the last assignment
            // wins.
            if (_safetyMode == CsvThreadSafetyMode.Full)
            {
                // Slow path: Acquire lock only for the expensive creation of the whole array
                lock (_conversionLock!)
                {
                    // Double-check that another thread didn't create the array while we waited for the lock
                    if (_convertedCache == null)
                        _convertedCache = ConvertToArrayInternal();
                }
            }
            else
            {
                // Fast path: Assume single-threaded access, no lock needed
                _convertedCache = ConvertToArrayInternal();
            }

            return _convertedCache;
        }

        /// <summary>
        /// Helper method to perform the actual conversion.
        /// </summary>
        /// <returns>An array of strings.</returns>
        private string[] ConvertToArrayInternal()
        {
            var stringArray = new string[Count];
            for (int i = 0; i < Count; i++)
                stringArray[i] = this[i];

            return stringArray;
        }

        /// <summary>
        /// Implicitly converts a StringParts instance to a string array.
        /// </summary>
        public static implicit operator string[](StringParts obj) => obj.ToArray();

        /// <summary>
        /// Enumerating forces the full conversion and caches it, unlike indexing a single part.
        /// </summary>
        public IEnumerator<string> GetEnumerator() => ((IEnumerable<string>)ToArray()).GetEnumerator();
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
