using System.Linq;
using System.Buffers;
using static Utils.Parsing.Csv;

namespace TextProcessing;

/// <summary>
/// Provides high-performance methods for analyzing and processing CSV files.
/// </summary>
public static class CsvToolkit
{
	/// <summary>
	/// Represents the result of column analysis.
	/// </summary>
	public sealed class ColumnAnalysisResult
	{
		/// <summary>
		/// Entry i is true once column i has been seen non-empty in the header or in any data row
		/// of matching width.
		/// </summary>
		public bool[] NonEmptyFlags	{ get; }
		public int TotalColumns => NonEmptyFlags.Length;
		public int NonEmptyCount { get; }

		/// <summary>
		/// Indices of columns containing non-empty values
		/// </summary>
		public int[] NonEmptyIndexes { get; }

	    /// <summary>
	    /// The flags array is kept as passed, not copied, so changes made by the caller show up in
	    /// NonEmptyFlags but not in NonEmptyIndexes.
	    /// </summary>
	    internal ColumnAnalysisResult(bool[] flags, int nonEmptyCount)
	    {
		    NonEmptyFlags = flags;
		    NonEmptyCount = nonEmptyCount;

			NonEmptyIndexes = Enumerable
				.Range(0, flags.Length)
				.Where(i => flags[i])
				.ToArray();
		}
	}

	/// <summary>
	/// Returns null when the file is empty or the header cannot be split. The header counts as a
	/// row, so a column with a title is never treated as empty.
	/// </summary>
	public static ColumnAnalysisResult AnalyzeColumns(string filePath, char separator = ',', char quote = '"')
	{
		using var reader = new StreamReader(filePath);
			
		// Read the header to determine the total number of columns
		string? headerLine = reader.ReadLine();
		if (headerLine == null)
			return null!;
			
		var headerParts = headerLine.CsvSplit(separator, quote);
		if (headerParts == null)
			return null!;
			
		int totalColumns = headerParts.Count;
		var nonEmptyFlags = new bool[totalColumns];
		int nonEmptyCount = 0;
			
		// Check the header first
		for (int i = 0; i < totalColumns; i++)
		{
			if (!string.IsNullOrEmpty(headerParts[i]))
			{
				nonEmptyFlags[i] = true;
				nonEmptyCount++;
			}
		}
			
		// If all columns already have values after the header, exit early
		if (nonEmptyCount == totalColumns)
			return new ColumnAnalysisResult(nonEmptyFlags, nonEmptyCount);
			
		// Continue checking the remaining data
		string? line;
		while ((line = reader.ReadLine()) != null)
		{
			var parts = line.CsvSplit(separator, quote);
			// Rows whose field count differs from the header are skipped entirely, so they can
			// never mark a column as non-empty.
			if (parts == null || parts.Count != totalColumns) continue;
				
			for (int i = 0; i < totalColumns; i++)
			{
				if (!nonEmptyFlags[i] && !string.IsNullOrEmpty(parts[i]))
				{
					nonEmptyFlags[i] = true;
					nonEmptyCount++;
				}
			}
				
			// If all columns now have values, exit the loop early
			if (nonEmptyCount == totalColumns)
				break;
		}
			
		return new ColumnAnalysisResult(nonEmptyFlags, nonEmptyCount);
	}
		
	public static void FilterColumns(
		string inputPath, 
		string outputPath, 
		IEnumerable<int> columnIndexesToKeep, 
		char separator = ',', 
		char quote = '"')
	{
		// Sorting makes kept columns come out in source order whatever order the caller gives.
		// Duplicate indexes are kept, so such a column is written twice.
		var sortedIndexes = columnIndexesToKeep.OrderBy(i => i).ToArray();
		if (sortedIndexes.Length == 0)
		{
			// If no columns remain, create an empty file or handle appropriately
			File.WriteAllText(outputPath, string.Empty);
			return;
		}
			
		using var reader = new StreamReader(inputPath);
		using var writer = new StreamWriter(outputPath);
			
		string? line;
		while ((line = reader.ReadLine()) != null)
		{
			var parts = line.CsvSplit(separator, quote);
			// A line that cannot be split is dropped from the output rather than copied through.
			if (parts == null)
				continue;
				
			// Re-assemble the line with only the selected columns
			var resultParts = GetFilteredAndQuotedParts(parts, sortedIndexes, separator, quote);

			// Use string.Join once at the end for better performance than manual concatenation
			writer.WriteLine(string.Join(separator.ToString(), resultParts));
		}
	}

	/// <summary>
	/// Re-assembles a CSV line by extracting specified columns and applying quoting rules.
	/// </summary>
	private static IEnumerable<string> GetFilteredAndQuotedParts(
		StringParts parts,
		int[] indexes,
		char separator,
		char quote)
	{
	    for (var i = 0; i < indexes.Length; i++)
	    {
		    // An index past the end of a short row yields an empty field, so every output line has
		    // the same number of fields.
		    var sourceIndex = indexes[i];

		    // Use a check to prevent exceptions if an index is out of bounds
		    var value = sourceIndex < parts.Count
				? parts[sourceIndex]
				: string.Empty;

			// Values are re-quoted because the split removed the original quoting; without this, a
			// value containing the separator would break into extra columns.
			yield return value.QuoteIfNecessary(separator, quote);
		}
	}
		
	/// <summary>
	/// Escapes the CSV value if it contains separators, quotes, or newlines.
	/// <para>
	/// Optimized version: This implementation uses a single memory allocation strategy.
	/// It pre-calculates the required length and constructs the final string directly.
	/// </para>
	/// </summary>
	/// <param name="value">Target string</param>
	/// <param name="separator">CSV delimiter</param>
	/// <param name="quote">CSV quotation character</param>
	/// <returns>Quoted string</returns>
	public static string QuoteIfNecessary(this string value, char separator, char quote)
	{
		// A null value is written as an empty field instead of throwing.
		if (value == null)
			value = string.Empty;

	    // First, perform a fast scan to check if quoting is needed.
	    // This method avoids the string allocation on the common path.
	    var needsQuoting = false; // is <<quotation required>>
	    var numberOfQuotes = 0;
	    foreach(var c in value)
	    {
		    if (c == quote)
		    {
			    needsQuoting = true;
			    numberOfQuotes++;
		    }
		    else if (c == separator || c == '\r' || c == '\n')
		    {
			    needsQuoting = true;
		    }
	    }
	    // If no quote is necessary, return the original string as it is.
	    if (!needsQuoting)
		    return value;

	    // If quoting is necessary, calculate the final string length.
	    // New string length = Original string length + enclosing quotes (x2) + escaped quotes (number of quote characters)
	    var finalLength = value.Length + 2 + numberOfQuotes;

	    // Build the final string directly in memory using a single allocation.
	    return Create(finalLength, (value, quote), static (span, state) =>
	    {
		    // The lambda is static and gets its data through state, so it captures nothing.
		    var (value, quote) = state;

		    // 1. Start quote
		    span[0] = quote;
		    var currentIndex = 1;

		    foreach(var c in value)
		    {
			    // Copy each character and double it if it is a quote character.
			    span[currentIndex++] = c;
			    if (c == quote)
			    {
				    span[currentIndex++] = quote;
			    }
		    }

		    // 3. End quote
		    span[currentIndex] = quote;
	    });
	}

	// net48 has no string.Create (nor SpanAction); this fills a char array through the same callback.
	private delegate void SpanAction<T, TArg>(Span<T> span, TArg arg);
	private static string Create<TState>(int length, TState state, SpanAction<char, TState> action)
	{
		var chars = new char[length];
		action(chars, state);
		return new string(chars);
	}
}
