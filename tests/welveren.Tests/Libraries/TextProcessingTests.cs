/*
 * Tests CsvFile, TabFile and CsvToolkit on small files that Write creates in a per-instance
 * temporary folder, which Dispose deletes. The tests cover header reading, value and record
 * enumeration, the reader's reuse of one record object, a column limit, empty-column detection and
 * filtering, and quoting of values on output.
 */
using System.Text;
using TextProcessing;
using Xunit;

namespace welveren.Tests.Libraries;

public class TextProcessingTests : IDisposable
{
	readonly string dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "tp" + Guid.NewGuid().ToString("N"))).FullName;
	public void Dispose() => Directory.Delete(dir, true);

	string Write(string name, string text)
	{
		var path = Path.Combine(dir, name);
		File.WriteAllText(path, text);
		return path;
	}

	[Fact]
	public void CsvFile_EnumeratesValuesAndRecordsByName()
	{
		// The second data row shows a quoted field whose doubled quotes must read back as single
		// quotes.
		var path = Write("t.csv", "NAME,POP\n\"Alpha, AK\",10\n\"Say \"\"hi\"\"\",2\n");
		Assert.Equal(new[] { "NAME", "POP" }, CsvFile.ReadHeader(path));
		Assert.Equal(new[] { "Alpha, AK|10", "Say \"hi\"|2" }, CsvFile.EnumerateValues(path).Select(v => string.Join("|", v)).ToArray());
		var records = CsvFile.EnumerateRecords(path).ToList();
		// The lookup uses "pop" against the header POP, so record field names match without regard
		// to case.
		Assert.Equal(new[] { "10", "2" }, records.Select(r => r["pop"]));
		// Line holds the record's raw text, quotes included.
		Assert.Equal("\"Alpha, AK\",10", records[0].Line);
		// Without a header, the header row comes back as the first data row.
		Assert.Equal(new[] { "NAME|POP", "Alpha, AK|10" }, CsvFile.EnumerateValues(path, hasHeader: false).Take(2).Select(v => string.Join("|", v)));
	}

	[Fact]
	public void CsvReader_ReusesOneRecordAndHonoursColumnLimit()
	{
		using var reader = CsvFile.OpenReader(Write("t.csv", "A,B,C\n1,2,3\n4,5,6\n"), numberOfColumns: 2);
		var seen = reader.ToList();
		// The reader hands back the same record object each time, so its values must be copied
		// before it advances. The column limit of 2 drops C.
		Assert.Same(seen[0], seen[1]);
		Assert.Equal(new[] { "4", "5" }, seen[1].ToArray());
		// When there is no header, fields are named Column_1, Column_2 and so on.
		Assert.Equal(new[] { "Column_1", "Column_2", "Column_3" }, CsvFile.OpenReader(Write("n.csv", "1,2,3\n"), hasHeader: false).Schema.Fields.Select(f => f.Name));
	}

	[Fact]
	public void TabFile_And_TabReader_SplitOnTabs()
	{
		var path = Write("t.tab", "NAME\tPOP\nAlpha, AK\t10\nBeta\t2\n");
		Assert.Equal(new[] { "NAME", "POP" }, TabFile.ReadHeader(path));
		Assert.Equal(new[] { "Alpha, AK|10", "Beta|2" }, TabFile.EnumerateValues(path).Select(v => string.Join("|", v)).ToArray());
		Assert.Equal(new[] { "10", "2" }, TabFile.EnumerateRecords(path).Select(r => r["POP"]).ToArray());
		using var reader = TabFile.OpenReader(path, false, Encoding.UTF8);
		// Called with false, the reader yields all three lines, the header line included.
		Assert.Equal(3, reader.Count());
	}

	[Fact]
	public void CsvToolkit_FindsAndKeepsNonEmptyColumns()
	{
		// Columns B and D are empty in every row. C has a value only in the last row, and that is
		// enough to keep it.
		var path = Write("t.csv", "A,,C,\n1,,,\n2,,\"x,y\",\n");
		var result = CsvToolkit.AnalyzeColumns(path);
		Assert.Equal(new[] { 0, 2 }, result.NonEmptyIndexes);
		var output = Path.Combine(dir, "out.csv");
		CsvToolkit.FilterColumns(path, output, result.NonEmptyIndexes);
		// The value x,y contains the delimiter, so it is quoted again on output.
		Assert.Equal(new[] { "A,C", "1,", "2,\"x,y\"" }, File.ReadAllLines(output));
	}

	/// <summary>
	/// Quoting happens when the value holds the delimiter, a quote or a line break, and inner
	/// quotes are doubled.
	/// </summary>
	[Theory]
	[InlineData("plain", "plain")]
	[InlineData("a,b", "\"a,b\"")]
	[InlineData("say \"hi\"", "\"say \"\"hi\"\"\"")]
	[InlineData("two\nlines", "\"two\nlines\"")]
	public void CsvToolkit_QuoteIfNecessary(string value, string expected) => Assert.Equal(expected, value.QuoteIfNecessary(',', '"'));
}
