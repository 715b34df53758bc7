/*
 * Tests the data-view adapters over a CSV file and a DBF file, and the regex that SearchParams
 * builds. Each test instance creates its own uniquely named temporary folder in a field
 * initializer, and xUnit's call to Dispose deletes it recursively. The CSV adapter scans its file
 * in the background, so its test polls ScanComplete before reading. The DBF adapter opens its file
 * only after DbfOut has been disposed. Names maps the POP key to a display name for both adapters.
 */
using DataFileTools;
using DataView;
using DBase;
using Xunit;

namespace welveren.Tests.Libraries;

public class DataViewTests : IDisposable
{
	/// <summary>
	/// The "N" Guid format gives 32 hex digits with no hyphens, so every instance gets a separate
	/// folder.
	/// </summary>
	readonly string dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "dv" + Guid.NewGuid().ToString("N"))).FullName;
	public void Dispose() => Directory.Delete(dir, true);

	static readonly Dictionary<string, string> Names = new() { ["POP"] = "Population" };

	[Fact]
	public void CsvFileAdapter_ServesRowsAfterScan()
	{
		var path = Path.Combine(dir, "t.csv");
		File.WriteAllText(path, "NAME,POP\n\"Alpha, AK\",10\nBeta,300\nGamma,7");
		using var adapter = new CsvFileAdapter(DataFile.Analyze(path, disableFormatFileUsage: true), Names);
		// Polls at most 100 times at 50 ms, about five seconds, and then asserts anyway.
		for (var wait = 0; !adapter.ScanComplete && wait < 100; wait++)
			Thread.Sleep(50);
		Assert.Equal(3, adapter.RowCount);
		// The quoted field keeps its embedded comma, so this row has two values, not three.
		Assert.Equal(new[] { "Alpha, AK", "10" }, adapter[0]);
		Assert.Equal("7", adapter.GetValue(2, 1));
		// A column or row index past the data gives null rather than an exception.
		Assert.Null(adapter.GetValue(2, 5));
		Assert.Null(adapter[3]);
		Assert.True(adapter.GetColumn(1, out var key, out var name, out var type));
		// The key comes from the header and the name from Names. Short is inferred from the values
		// 10, 300 and 7.
		Assert.Equal(("POP", "Population", DataType.Short), (key, name, type));
	}

	[Fact]
	public void DbfFileAdapter_ServesRecordsAndColumnTypes()
	{
		var path = Path.Combine(dir, "t.dbf");
		// The using block closes the writer before the adapter opens the same path.
		using (var dbf = new DbfOut(File.Create(path)))
		{
			dbf.AddColumn("NAME", false, 10);
			dbf.AddColumn("POP", true, 6);
			dbf.Write(new[] { "Alpha", "10" });
			dbf.Write(new[] { "Beta", "300" });
		}
		using var adapter = new DbfFileAdapter(path, Names);
		Assert.Equal((2, 2), (adapter.RowCount, adapter.ColumnCount));
		Assert.Equal(new[] { "Beta", "300" }, adapter[1]);
		Assert.Equal("Alpha", adapter.GetValue(0, 0));
		adapter.GetColumn(0, out var key, out _, out var type);
		Assert.Equal(("NAME", DataType.String), (key, type));
		adapter.GetColumn(1, out _, out var name, out type);
		// The column added with true and width 6 is reported as Float, with its name taken from
		// Names.
		Assert.Equal(("Population", DataType.Float), (name, type));
	}

	/// <summary>
	/// The cases in order: AnyPart matches inside a word; MatchCase rejects "New" for "new";
	/// FromBeginning rejects a match that starts later; EntireField rejects extra text; whole-word
	/// rejects "Yorkshire"; "." is literal unless UseRegex is set.
	/// </summary>
	[Theory]
	[InlineData("new", MatchType.AnyPart, false, false, "Renew York", true)]
	[InlineData("new", MatchType.AnyPart, true, false, "New York", false)]
	[InlineData("new", MatchType.FromBeginning, false, false, "Renew", false)]
	[InlineData("new york", MatchType.EntireField, false, false, "New York City", false)]
	[InlineData("york", MatchType.AnyPart, false, true, "Yorkshire", false)]
	[InlineData("a.c", MatchType.AnyPart, false, false, "abc", false)]
	[InlineData("a.c", MatchType.AnyPart, false, false, "abc", true, true)]
	public void SearchParams_CreateRegexFollowsOptions(string pattern, MatchType matchType, bool matchCase, bool wholeWord, string value, bool expected, bool useRegex = false)
	{
		var sp = new SearchParams { Pattern = pattern, MatchType = matchType, MatchCase = matchCase, MatchWholeWord = wholeWord, UseRegex = useRegex };
		Assert.Equal(expected, sp.CreateRegex().IsMatch(value));
	}
}
