using System;
using System.Collections.Generic;

namespace Utils.Parsing
{
    /// <summary>
    ///     Handles reading of legacy CSV files. Some of the established idioms don't appear to strictly adhere
    ///     to RFC 4180, or even to Excel's behavior.
    /// </summary>
    public static class LegacyCsv
    {
        /// <summary>
        /// One parsed CSV line held as slices of a shared char buffer. Strings are built on demand,
        /// and doubled quotes are collapsed only in slices flagged for conversion.
        /// </summary>
        public sealed class StringParts : IReadOnlyList<string>
        {
            /// <summary>
            ///     The array of index, length pairs; indices follow the index method in the interface.
            /// </summary>
            private readonly (int start, int length, bool convert)[] _parts;

            /// <summary>
            ///     The char array contains all the characters in the line without the delimeters.
            /// </summary>
            private readonly char[] _charArray;

            /// <summary>
            ///     This caches string of value in a converted array.
            /// </summary>
            private string[]? _convertedCache;

            private readonly string _quoteString;
            private readonly string _doubleQuoteString;

            internal StringParts(char[] charArray, (int, int, bool)[] parts, char quote)
            {
                _charArray = charArray ?? throw new ArgumentNullException(nameof(charArray));
                _parts = parts ?? throw new ArgumentNullException(nameof(parts));
                _quoteString = new string(quote, 1);
                _doubleQuoteString = new string(quote, 2);
            }

            /// <summary>
            ///     Gets the part of at the given index.
            /// </summary>
            public string this[int index]
            {
                // Before ToArray is called, each access allocates a new string. After it, the
                // access reads the cache.
                get
                {
                    if (_convertedCache is not null)
                    {
                        return _convertedCache[index];
                    }
                    var (start, length, convert) = _parts[index];
                    var raw = new string(_charArray, start, length);
                    // For example, with quote '"', the raw text a""b becomes a"b.
                    return (convert
                        ? raw.Replace(_doubleQuoteString, _quoteString)
                        : raw);
                }
            }

            /// <summary>
            ///     Get's the count of the number of parts.
            /// </summary>
            public int Count => _parts.Length;

            /// <summary>
            ///     Converts this to an array.
            /// </summary>
            public string[] ToArray()
            {
                // The array is built once and then reused. Callers receive the same instance, so
                // changing it changes later reads.
                return _convertedCache ?? (_convertedCache = ConvertToArrayInternal());
            }

            /// <summary>
            ///     Converts this to an array implicitly.
            /// </summary>
            public static implicit operator string[](StringParts obj)
            {
                return obj.ToArray();
            }

            private string[] ConvertToArrayInternal()
            {
                var ret = new string[Count];
                for (var i = 0; i < Count; i++)
                {
                    ret[i] = this[i];
                }
                return ret;
            }

            /// <summary>
            ///     Gets the enumerator to iterate over the contents of this.
            /// </summary>
            public System.Collections.Generic.IEnumerator<string> GetEnumerator()
            {
                // Enumeration goes through ToArray, so it fills the cache.
                return ((IEnumerable<string>)ToArray()).GetEnumerator();
            }

            /// <summary>
            ///     Gets the enumerator to iterate over the contents of this.
            /// </summary>
            System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
            {
                return GetEnumerator();
            }
        }

        private enum ParserState
        {
            LineStart,
            WordStart,
            InWord,
            InQuotedWord,
            AfterQuote,
            EscapedQuote,
        }
    }
}
